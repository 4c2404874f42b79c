/*
 * Holds a settable collection of ObjectIds for connected components; it has no behaviour of its
 * own.
 */
using Autodesk.AutoCAD.DatabaseServices;
using AutoCADPelneren.Comms;
using AutoCADPelneren.Model;
using System.Security.Policy;
using System.Windows;

namespace AutoCADPelneren.Utility
{
    public class AttachedComponent
    {
        #region Properties        
        public ObjectIdCollection ConnectedCompoents { get; set; }
        #endregion
    }
}
