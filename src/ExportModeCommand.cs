/*
 * Exports the drawing's plugin components. Run calls Export, which collects the ids on the
 * PelneRenForAutoCAD layer, asks for a .cfa path and hands the ids to write inside a document lock
 * and transaction. write puts a Units record first, turns each hatch into a component converted to
 * base units, and asks ValidateExport whether everything lies inside the room. Only then does it
 * serialize the collection to Object.xml and zip that file to the chosen path. ValidateExport and
 * Export share OofB_ComponentList, which carries the out-of-room report to the message box and is
 * cleared once shown. The remaining private helpers find an entity by component name and hide an
 * entity with its attached hatch or arrow.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Internal;
using AutoCADPelneren.Comms;
using AcValue = Autodesk.AutoCAD.DatabaseServices.Value;
using AutoCADPelneren.Utility;
using System.Collections.Generic;
using System.IO;
using Ionic.Zip;
using Autodesk.AutoCAD.Geometry;
using AutoCADPelneren.Model;
using Autodesk.AutoCAD.Runtime;

namespace AutoCADPelneren
{
    /// <summary>
    /// Singleton command behind the ribbon's export button; it gathers the components on the
    /// PelneRenForAutoCAD layer, checks that they sit inside the room, and writes them as zipped
    /// XML.
    /// </summary>
    public class ExportModeCommand
    {
        List<PelneRenForAutoCADComponent> objEntityCollection;

        /// <summary>
        /// Unit the exported values are converted to; while it is Undefined, write uses the active
        /// drawing's INSUNITS setting instead.
        /// </summary>
        public Autodesk.AutoCAD.DatabaseServices.UnitsValue unitToDump { get; set; }

        static ExportModeCommand m_Insatance;
        /// <summary>
        /// Created on the first call and reused afterwards, so unitToDump and the out-of-room
        /// report persist between exports.
        /// </summary>
        public static ExportModeCommand Instance()
        {
            if (m_Insatance == null)
                m_Insatance = new ExportModeCommand();
            return m_Insatance;
        }
        public void Run()
        {
            Export();
        }

        private void Export()
        {
            try
            {
                // Ids are gathered before the dialog and outside the lock; only the hatches among
                // them end up exported.
                ObjectIdCollection collection = EntityManager.GetEntitiesOnLayer("PelneRenForAutoCAD");
                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                Database database = doc.Database;
                  
                string fileName=  SaveDialog();
                // A cancelled dialog leaves FileName empty and a failed one yields null; both end
                // the export before the document is locked.
                if (fileName == null || fileName =="")
                    return;

                // The lock is taken after the dialog and released with the transaction.
                using (doc.LockDocument())
                using (Transaction acTrans = database.TransactionManager.StartTransaction())
                {
                    // write only reads entities through acTrans; a false result is told apart by
                    // OofB_ComponentList, which ValidateExport fills only when a room exists and
                    // something lies outside it.
                    if (write(collection, fileName, acTrans) == true)
                    {
                        acTrans.Commit();
                        acTrans.Dispose();
                        System.Windows.Forms.MessageBox.Show("Exported");
                    }
                    else if (OofB_ComponentList == null)
                    {
                        // Nothing is out of the room: there is no room, or the file could not be
                        // written.
                        System.Windows.Forms.MessageBox.Show("Export aborted: no room was found, or the file could not be written.", "PelneRenForAutoCAD");
                    }
                    else
                    {
                        string currentlist = OofB_ComponentList.Replace("|", "\n");
                        System.Windows.Forms.MessageBox.Show("Some Component going out of room so export aborted.\n" + currentlist + "\n\n (Note : Directions mentioned according to PelneRen Orientations)", "PelneRenForAutoCAD");  
                        // Cleared after showing because ValidateExport appends to this field and
                        // fails on any non-null value, so a stale report would block the next
                        // export.
                        OofB_ComponentList = null;
                    }
                }
            }

            catch (System.Exception ex)
            {
            }
        }

        /// <summary>
        /// Builds the export list from the ids, validates it and writes the zip; returns true only
        /// after the zip is saved, and false on failed validation or on any exception, which is
        /// swallowed.
        /// </summary>
        public bool write(ObjectIdCollection entityCollection, string fileName, Transaction acTrans)
        {
            try
            {
                ExportCollection backgroundCollection = new ExportCollection();
                UnitsValue unit = unitToDump;

                // Example: with unitToDump Undefined and the drawing's INSUNITS set to Meters,
                // unit becomes Meters for both the Units record and the conversion of every
                // component.
                if (unitToDump == UnitsValue.Undefined)
                {
                    unit = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.Insunits;
                }

                PelneRenForAutoCADStringComm unitcomm = new PelneRenForAutoCADStringComm();
                unitcomm.Name = "Units";
                unitcomm.Type = "Units";
                unitcomm.Value = Wizard.GetUnitValue(unit);
                // The Units record goes in before any component, so it is always the collection's
                // first entry.
                backgroundCollection.BaseCommCollection.Add(unitcomm);

                foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId objId in entityCollection)
                {
                    {
                        Entity objEntity = AutoCADPojo.GetAutoCADEntity(objId, acTrans);
                        // Only hatches become components; every other entity type on the layer is
                        // skipped.
                        if (objEntity is Hatch)
                        {
                            PelneRenForAutoCADComponent comp = EntityManager.getDataToDump(objEntity);
                            // A row is added only once, matched by Name.
                            if (comp is PelneRenForAutoCADRackRow)
                            {
                              
                                // Example: two hatches whose components are rows named R1 give a
                                // single R1 entry, because the second finds the first by Name.
                                PelneRenForAutoCADComm backgroundObject = backgroundCollection.BaseCommCollection.Find(item => item.Name == comp.Name);
                                if (backgroundObject != null)
                                {
                                    continue;
                                }
                            }
                            // Racks are never exported as entries of their own.
                            if (comp is PelneRenForAutoCADRack)
                            {
                                continue;
                            }
                            if (comp != null)
                            {
                                backgroundCollection.BaseCommCollection.Add(comp);
                                // The list holds the same component object, so the values this
                                // conversion leaves on comp are the ones validated and serialized.
                                EntityManager.ConverObjectValueInBaseValues(comp, unit);
                            }
                        }
                    }
                }

                // Clears nulls so the Find and type checks in ValidateExport only see real
                // entries.
                backgroundCollection.BaseCommCollection.RemoveAll(item => item == null);
                if (!ValidateExport(backgroundCollection))
                    return false;
                // The XML goes to Object.xml in the process's current directory, replaced on each
                // export, and the zip is built from that file.
                using (FileStream writer = new FileStream("Object.xml", FileMode.Create, FileAccess.Write))
                {
                    System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(ExportCollection));
                    serializer.Serialize(writer, backgroundCollection);
                    writer.Close();
                }
                using (ZipFile zip = new ZipFile())
                {
                    // The archive holds that one file and is saved under the path the user chose.
                    zip.AddFile("Object.xml");
                    zip.Save(fileName);
                }

                return true;
            }
            catch (System.Exception E)
            {
                // An exception leaves OofB_ComponentList as it was, so Export reports it as a
                // missing room or an unwritable file.
                return false;
            }
        }

        private string SaveDialog()
        {
            try
            {
                System.Windows.Forms.SaveFileDialog diag = new System.Windows.Forms.SaveFileDialog();
                // Only .cfa files are offered; by default the dialog appends the extension when
                // the user omits it.
                diag.Filter = "PelneRen for AuotCad|*.cfa";
                // The dialog result is ignored; a cancel is detected later from the empty
                // FileName.
                diag.ShowDialog();
                return diag.FileName;
          
            }
            catch (System.Exception ex)
            {
                // null tells Export that the dialog failed, and the export stops.
                return null;
            }
        }

        /// <summary>
        /// Returns true only when a Room exists and no non-row component pokes out of its bounds.
        /// With no Room it returns false while leaving the list empty.
        /// </summary>
        public bool ValidateExport(ExportCollection listComp)
        {
            try
            {
                PelneRenForAutoCADTripletComm MaxRoomCorner = new PelneRenForAutoCADTripletComm();
                PelneRenForAutoCADTripletComm MinRoomCorner = new PelneRenForAutoCADTripletComm();
                // The first entry typed Room is used; if it is not a PelneRenForAutoCADRoom the
                // cast yields null and validation fails as if there were no room.
                PelneRenForAutoCADRoom room = listComp.BaseCommCollection.Find(x => x.Type == "Room") as PelneRenForAutoCADRoom;
                if (room != null)
                {
                    // The room bounds are in the same base units write converted the components
                    // to, so they compare directly.
                    MaxRoomCorner.X = room.BoundsMax.X;
                    MaxRoomCorner.Y = room.BoundsMax.Y;
                    MaxRoomCorner.Z = room.BoundsMax.Z;
                    MinRoomCorner.X = room.BoundsMin.X;
                    MinRoomCorner.Y = room.BoundsMin.Y;
                    MinRoomCorner.Z = room.BoundsMin.Z;
                    
                    objEntityCollection = new List<PelneRenForAutoCADComponent>();
                    objEntityCollection = null;

                    List<ObjectId> ids = new List<ObjectId>();
                    ExportCollection exportCollection = new ExportCollection();
                    foreach (PelneRenForAutoCADComm comp in listComp.BaseCommCollection)
                    {
                     
                        exportCollection.BaseCommCollection =listComp.BaseCommCollection;
                        if (comp is PelneRenForAutoCADComponent)
                        {
                            // Only components are tested, and neither the room itself nor rack
                            // rows, skipped just below, are checked against the bounds.
                            if (!(comp is PelneRenForAutoCADRoom))
                            {
                                PelneRenForAutoCADComponent component = comp as PelneRenForAutoCADComponent;
                                string diraction = null;
                                if (component is PelneRenForAutoCADRackRow)
                                    continue;
                                // Comparisons are strict, so a bound lying exactly on a room face
                                // counts as inside; X, Z and the lower Y limit apply to every
                                // tested component.
                                if (component.BoundsMin.X < MinRoomCorner.X )
                                    diraction += " Negative X-dir,";
                                if (component.BoundsMin.Z < MinRoomCorner.Z)
                                    diraction += " Negative Z-dir,";
                                if (component.BoundsMax.X > MaxRoomCorner.X)
                                    diraction += " Positive X-dir,";
                                if (component.BoundsMax.Z > MaxRoomCorner.Z)
                                    diraction += " Positive Z-dir,";
                                if (component.BoundsMin.Y < MinRoomCorner.Y)
                                    diraction += " Negative Y-dir,";
                                // Example: room top Y 3.0, ReturnHeight 0.5, SupplyHeight 0.3; a
                                // RectangularBlock may reach 3.8, while any other type fails above
                                // 3.0.
                                if (!string.Equals(comp.Type.ToString(), "RectangularBlock"))
                                {
                                    if (component.BoundsMax.Y  > MaxRoomCorner.Y)
                                        diraction += " Positive Y-dir,";
                                }
                                else
                                {
                                    if (component.BoundsMax.Y > MaxRoomCorner.Y +room.ReturnHeight + room.SupplyHeight)
                                        diraction += " Positive Y-dir,";
                                }
                                    // Appending to null yields a string, so a component D1 out on
                                    // two sides adds "D1 going out of room in  Negative X-dir,
                                    // Positive Z-dir,|"; Export turns each | into a line break.
                                    if (diraction != null)
                                        OofB_ComponentList = OofB_ComponentList + comp.Name + " going out of room in " + diraction + "|";
                                
                            }                          
                        }

                      
                    }

                    // Any non-null report fails validation; only Export clears it, after showing
                    // it.
                    if (OofB_ComponentList != null)
                    return false;
                    else
                        return true;
                }
              
                return false;
            }
            catch (System.Exception ex)
            {
                // An exception midway returns false and keeps the entries already appended, which
                // Export then shows as the report.
                return false;
            }
        }
        /// <summary>
        /// Shared out-of-room report: null means nothing was found; ValidateExport appends
        /// |-separated entries and Export displays and clears them.
        /// </summary>
        private string OofB_ComponentList = null;
       
        /// <summary>
        /// Scans the layer and writes to component the first id whose component Name equals
        /// item.Name; with no match, component is left unchanged and false is returned.
        /// </summary>
        private bool getObjectToHide(ref ObjectId component, PelneRenForAutoCADComm item)
        {
            ObjectIdCollection collection = HideComponent.GetEntitiesOnLayer("PelneRenForAutoCAD");
            {
                foreach (ObjectId id in collection)
                {
                    // Each check opens its own lock and transaction, one per scanned entity.
                    if (ReadEntity(id,item))
                    {
                        component = id;
                        return true;
                    }
                }
            }
            return false;
        }

     
        /// <summary>
        /// Returns true as soon as the entity's component carries item's Name; leaving the using
        /// block then disposes the transaction uncommitted, which AutoCAD treats as an abort, and
        /// nothing here was changed.
        /// </summary>
        private bool ReadEntity(ObjectId entity,PelneRenForAutoCADComm item)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database database = doc.Database;
            using (doc.LockDocument())
            using (Transaction acTrans = database.TransactionManager.StartTransaction())
           {
                Entity objEntity = AutoCADPojo.GetAutoCADEntity(entity, acTrans);
                PelneRenForAutoCADComponent comp = EntityManager.getData(objEntity);
                if (comp != null)
                {
                    if (comp.Name == item.Name)
                    {
                        return true;
                    }
                }
                // The flush and commit run only on the no-match path.
                database.TransactionManager.QueueForGraphicsFlush();
                Utils.FlushGraphics();
                acTrans.Commit();
                acTrans.Dispose();
            }
            return false;

        }

        /// <summary>
        /// Hides an entity with its linked hatch or arrow in one transaction; the result is false
        /// on every path, and an exception is swallowed with the transaction left uncommitted.
        /// </summary>
        private bool hideComponent(ObjectId entity)
        {
            try
            {

                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                Database database = doc.Database;
                using (doc.LockDocument())
                using (Transaction acTrans = database.TransactionManager.StartTransaction())
                {
                    Entity objEntity = AutoCADPojo.GetAutoCADEntity(entity, acTrans);
                    // For a polyline or leader, Visible is cleared on it and on the attached
                    // entity only when that entity is a Hatch.
                    if (objEntity is Polyline || objEntity is MLeader)
                    {
                        Entity attachedArrow = EntityManager.getHatchAttachedWith(objEntity, acTrans);
                        EntityManager.hideAttachedArrow(attachedArrow, acTrans);
                        if (attachedArrow is Hatch)
                        {
                            attachedArrow.Visible = false;
                            objEntity.Visible = false;
                        }

                    }
                    else
                    {
                        // Any other entity is hidden itself, and a hatch also has its attached
                        // arrow hidden.
                        objEntity.Visible = false;
                        if (objEntity is Hatch)
                        {
                            EntityManager.hideAttachedArrow(objEntity, acTrans);
                        }
                    }
                    database.TransactionManager.QueueForGraphicsFlush();
                    Utils.FlushGraphics();
                    acTrans.Commit();
                    acTrans.Dispose();
                }
            }
            catch (System.Exception ex)
            {
            }
            return false;
        }
    }
}
