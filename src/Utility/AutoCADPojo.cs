/*
 * Opens drawing objects as Entities inside a transaction the caller owns. The string overload
 * parses the id and calls the ObjectId overload. Both turn any failure into a null return, so
 * callers check for null instead of catching.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Security;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry; using Autodesk.AutoCAD.DatabaseServices;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using AutoCADPelneren.Model;
using AutoCADPelneren.Utility;
using System.Windows.Forms;
using Ionic.Zip;

namespace AutoCADPelneren.Utility
{
    static class AutoCADPojo
    {
        /// <summary>
        /// Get AutoCAD entity by id
        /// </summary>
        /// <param name="id">id</param>
        /// <param name="acTrans">transaction</param>
        /// <returns>Autocad entity</returns>
        public static Entity GetAutoCADEntity(string id, Transaction acTrans)
        {
            try
            {
                // The text is the ObjectId's numeric value, parsed as a 64-bit integer.
                var objId = new ObjectId(new IntPtr(Convert.ToInt64(id)));
                return GetAutoCADEntity(objId, acTrans);
            }
            catch (Exception exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Get AutoCAD entity by ObjectId
        /// </summary>
        /// <param name="entityId">ObjectId</param>
        /// <param name="acTrans">transaction</param>
        /// <returns>Autocad entity</returns>
        [HandleProcessCorruptedStateExceptions, SecurityCritical]
        public static Entity GetAutoCADEntity(this ObjectId entityId, Transaction acTrans)
        {
            try
            {
                // The last two arguments open the object even if it is erased or on a locked
                // layer. An object that is not an Entity gives null through the as cast. The
                // attributes let this catch also take corrupted-state exceptions such as access
                // violations.
                return acTrans.GetObject(entityId, OpenMode.ForWrite, true, true) as Entity;
            }
            catch (Exception exception)
            {
                return null;
            }
        }
    }
}
