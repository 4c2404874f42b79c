/*
 * Stores model components as JSON in entity XData, reads them back, and handles drawing objects
 * linked by id. Writes go through DumpObjectIntoEnity, which registers the application name and
 * then writes a 1001 name entry followed by one 1000 string. Readers scan the 1000 entries and
 * keep the last one. An entity's XData may instead hold ids as text, a hatch id first and a leader
 * id after a comma; the hatch, arrow and removal helpers parse that form. Every method with a body
 * catches all exceptions and then returns null or stops quietly.
 */
using AutoCADPelneren.Forms.Editors;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using WinForm = System.Windows.Forms;
using System;
using Autodesk.AutoCAD.Windows.Data;
using Newtonsoft.Json;
using AutoCADPelneren.Comms;
using Newtonsoft.Json.Linq;
using AutoCADPelneren.Utility;
using AutoCADPelneren.Model;
using Document = Autodesk.AutoCAD.ApplicationServices.Document;

namespace AutoCADPelneren {
    internal static class EntityManager {
        /// <summary>
        /// Deserializes twice: first as the base component to read its Type, then, through
        /// SelectObjectAndDump, as the matching subclass. Each 1000 entry overwrites the result, so
        /// the last one wins. Returns null when there is no XData, when the Type is unknown, or
        /// when any step throws, such as XData holding plain id text rather than JSON.
        /// </summary>
        public static PelneRenForAutoCADComponent getDataToDump(this Entity selectedObj) {
            try {
                ResultBuffer rb = selectedObj.XData;
                PelneRenForAutoCADComponent result = null;
                if (rb != null) {
                    var rbenum = rb.GetEnumerator();
                    while (rbenum.MoveNext()) {
                        var item = rbenum.Current;
                        if (item.TypeCode == 1000) {
                            var comp = JsonConvert.DeserializeObject<PelneRenForAutoCADComponent>(item.Value.ToString());
                            result = SelectObjectAndDump(item, comp.Type);
                            // The Name setter's unique-name rule ran before EntityID was read, so
                            // it took the component's own entry in its list for a clash. The
                            // component read back keeps the name it was written with.
                            if (result != null)
                                ((PelneRenForAutoCADComm)result).Name = comp.Name;
                        }
                    }
                    rb.Dispose();
                }
                return result;
            } catch (System.Exception e) {
                return null;
            }
        }

        /// <summary>
        /// Maps the Type string to its subclass with a case-sensitive switch, so "crac" or any
        /// unlisted type returns null. Malformed JSON also returns null.
        /// </summary>
        private static PelneRenForAutoCADComponent SelectObjectAndDump(TypedValue tv, String type) {
            try {
                switch (type) {
                    case "Crac":
                        PelneRenForAutoCADCRAC crac = JsonConvert.DeserializeObject<PelneRenForAutoCADCRAC>(tv.Value.ToString());
                        return crac;
                    case "Room":
                        PelneRenForAutoCADRoom room = JsonConvert.DeserializeObject<PelneRenForAutoCADRoom>(tv.Value.ToString());
                        return room;
                    case "Rack":
                        PelneRenForAutoCADRack rack = JsonConvert.DeserializeObject<PelneRenForAutoCADRack>(tv.Value.ToString());
                        return rack;
                    case "RackRow":
                        PelneRenForAutoCADRackRow rackRow = JsonConvert.DeserializeObject<PelneRenForAutoCADRackRow>(tv.Value.ToString());
                        return rackRow;
                    case "PDU":
                        PelneRenForAutoCADPDU pdu = JsonConvert.DeserializeObject<PelneRenForAutoCADPDU>(tv.Value.ToString());
                        return pdu;
                    case "RectangularBlock":
                        PelneRenForAutoCADRectangularBlock blk = JsonConvert.DeserializeObject<PelneRenForAutoCADRectangularBlock>(tv.Value.ToString());
                        return blk;
                    case "TileRow":
                        PelneRenForAutoCADTileRow tile = JsonConvert.DeserializeObject<PelneRenForAutoCADTileRow>(tv.Value.ToString());
                        return tile;
                    default: return null;
                }
            } catch (System.Exception e) {
                return null;
            }
        }

        /// <summary>
        /// Scales the component's bounds in place from the given unit to meters. For a rack row,
        /// each rack is converted first by recursion, then the row's own bounds. With a factor of
        /// 0.001, a BoundsMax.X of 2400 becomes 2.4. Calling it twice on the same object scales
        /// twice, and an exception midway leaves the values partly converted.
        /// </summary>
        public static void ConverObjectValueInBaseValues(PelneRenForAutoCADComponent comp, UnitsValue value) {
            try {
                var conversionFactor = UnitsConverter.GetConversionFactor(value, UnitsValue.Meters);
                var rackRow = comp as PelneRenForAutoCADRackRow;
                if (rackRow != null) {
                    foreach (var rack in rackRow.Racks) {
                        ConverObjectValueInBaseValues(rack,value);
                    }
                }

                comp.BoundsMax.X = comp.BoundsMax.X * conversionFactor;
                comp.BoundsMax.Y = comp.BoundsMax.Y * conversionFactor;
                comp.BoundsMax.Z = comp.BoundsMax.Z * conversionFactor;
                comp.BoundsMin.X = comp.BoundsMin.X * conversionFactor;
                comp.BoundsMin.Y = comp.BoundsMin.Y * conversionFactor;
                comp.BoundsMin.Z = comp.BoundsMin.Z * conversionFactor;

                // Rooms also hold return and supply heights in drawing units, so those take the
                // same factor.
                if (comp is PelneRenForAutoCADRoom) {
                    (comp as PelneRenForAutoCADRoom).ReturnHeight = (comp as PelneRenForAutoCADRoom).ReturnHeight * conversionFactor;
                    (comp as PelneRenForAutoCADRoom).SupplyHeight = (comp as PelneRenForAutoCADRoom).SupplyHeight * conversionFactor;
                }
            } catch (System.Exception e) {

            }
        }

        /// <summary>
        /// Unlike getDataToDump, this yields only the base component type. It returns an empty
        /// component, not null, when there is no XData or no 1000 entry, and null only on an
        /// exception. The last 1000 entry wins.
        /// </summary>
        public static PelneRenForAutoCADComponent getData(Entity selectedObj) {
            try {
                ResultBuffer rb = selectedObj.XData;
                PelneRenForAutoCADComponent result = new PelneRenForAutoCADComponent();
                if (rb != null) {
                    var rbenum = rb.GetEnumerator();
                    while (rbenum.MoveNext()) {
                        var item = rbenum.Current;
                        if (item.TypeCode == 1000) {
                            result = JsonConvert.DeserializeObject<PelneRenForAutoCADComponent>(item.Value.ToString());
                        }

                    }
                }
                return result;
            } catch (System.Exception e) {
                return null;
            }
        }

        /// <summary>
        /// Serialises the component and writes it as XData under the "PelneRenForAutoCAD"
        /// application name, replacing whatever XData the entity held.
        /// </summary>
        public static void DumpObjectIntoEnity(this Entity globalentity, PelneRenForAutoCADComponent comp) {
            try {
                var entity = globalentity;
                Document doc = Application.DocumentManager.MdiActiveDocument;
                Database db = doc.Database;
                // The id is taken before the polyline-to-hatch swap below, so a polyline's JSON,
                // though stored on its hatch, records the polyline's id.
                comp.EntityID = entity.Id.OldId;
                using (doc.LockDocument())
                using (Transaction acTrans = db.TransactionManager.StartTransaction()) {
                    // For a polyline, the XData goes onto the hatch whose id is the first field of
                    // the polyline's XData. If that lookup yields null, the write below throws and
                    // the outer catch returns without committing.
                    if (entity is Polyline) {
                        entity = getHatchAttachedWith(entity, acTrans);
                    }
                    string jsonData = null;
                    // Plain serialization throws JsonSerializationException on a reference loop.
                    // The retry writes $id/$ref markers so shared or cyclic objects can still be
                    // serialized.
                    try {
                        jsonData = JsonConvert.SerializeObject(comp);
                    } catch (JsonSerializationException cycle) {
                        jsonData = JsonConvert.SerializeObject(comp, new JsonSerializerSettings {
                            PreserveReferencesHandling = PreserveReferencesHandling.Objects,
                            Formatting = Formatting.Indented
                        });
                    }
                    
                    // AutoCAD accepts XData only under an application name registered in the
                    // RegAppTable, so registration must come before the assignment.
                    AddRegAppTableRecord("PelneRenForAutoCAD");
                    ResultBuffer value = new ResultBuffer(new TypedValue(1001, "PelneRenForAutoCAD"), new TypedValue(1000, jsonData));
                    entity.XData = value;
                    value.Dispose();
                    acTrans.Commit();
                    acTrans.Dispose();
                }
            } catch (System.Exception e) {

            }
        }

        /// <summary>
        /// Writes a raw string, such as comma-separated ids, under the same application name. It
        /// starts no transaction and takes no document lock, so the caller must already hold the
        /// entity open for write inside its own transaction.
        /// </summary>
        public static void DumpObjectIntoEnity(this Entity entity, String value) {
            try {
                AddRegAppTableRecord("PelneRenForAutoCAD");
                ResultBuffer value1 = new ResultBuffer(new TypedValue(1001, "PelneRenForAutoCAD"), new TypedValue(1000, value));
                entity.XData = value1;
                value1.Dispose();
            } catch (System.Exception e) {

            }
        }

        /// <summary>
        /// Opens the table for read and upgrades to write only when the name is missing, so repeat
        /// calls for an existing name change nothing. It commits its own transaction, which nests
        /// inside any transaction the caller already has open.
        /// </summary>
        private static void AddRegAppTableRecord(string regAppName) {
            try {
                var doc = Application.DocumentManager.MdiActiveDocument;
                var ed = doc.Editor;
                var db = doc.Database;
                var trans = doc.TransactionManager.StartTransaction();
                using (trans) {
                    var rat = (RegAppTable)trans.GetObject(db.RegAppTableId, OpenMode.ForRead, false);
                    if (!rat.Has(regAppName)) {
                        rat.UpgradeOpen();
                        var ratr = new RegAppTableRecord();
                        ratr.Name = regAppName;

                        rat.Add(ratr);
                        trans.AddNewlyCreatedDBObject(ratr, true);
                    }
                    trans.Commit();
                    trans.Dispose();
                }
            } catch (System.Exception e) {

            }
        }
        
        /// <summary>
        /// Rebuilds the ObjectId from a decimal string of its numeric id, the same form
        /// DumpObjectIntoEnity stores as EntityID via Id.OldId; a non-numeric string throws and
        /// nothing happens. Polylines are erased along with their linked hatch, hatches and
        /// multileaders are erased alone, and other types are left in place. In every case the
        /// selection is still cleared and the transaction committed.
        /// </summary>
        public static void RemoveEntity(String entityId) {
            try {
                ObjectId id = new ObjectId(new System.IntPtr(Convert.ToInt64(entityId)));
                Document doc = Application.DocumentManager.MdiActiveDocument;
                Database db = doc.Database;
                using (doc.LockDocument())
                using (Transaction acTrans = db.TransactionManager.StartTransaction()) {
                    var en = AutoCADPojo.GetAutoCADEntity(id,acTrans);
                    if(en is Polyline) {
                        var entity = AutoCADPojo.GetAutoCADEntity(id, acTrans);
                        // This is the ResultBuffer overload of getData, so comp is the first comma
                        // field of the XData text, or null when there is none.
                        var comp = EntityManager.getData(entity.XData);
                        if (comp != null) {
                            var tileid = new ObjectId(new System.IntPtr(Convert.ToInt64(EntityManager.getData(entity.XData))));
                            var hatch = AutoCADPojo.GetAutoCADEntity(tileid, acTrans) as Hatch;
                            hatch.Erase();
                        }
                        entity.Erase();
                    } else if(en is Hatch) {
                        var hatch = AutoCADPojo.GetAutoCADEntity(id, acTrans) as Hatch;
                        hatch.Erase(true);
                    } else if(en is MLeader) {
                        var leader = AutoCADPojo.GetAutoCADEntity(id, acTrans);
                        leader.Erase();
                    }
                 
                    SelectionModel.RemoveAllSelection();
                    acTrans.Commit();
                    acTrans.Dispose();
                }
            } catch (System.Exception e) {

            }
        }

        /// <summary>
        /// Returns the second comma-separated field of the last 1000 entry, which is the leader id
        /// in the id layout; for "1234,5678" it gives "5678". Text with no comma comes back whole.
        /// It disposes the buffer it is given.
        /// </summary>
        public static string getArrowHead(ResultBuffer rb) {
            try {
                string result = null;
                if (rb != null) {
                    var rbenum = rb.GetEnumerator();
                    while (rbenum.MoveNext()) {
                        var item = rbenum.Current;
                        if (item.TypeCode == 1000) {
                            result = item.Value.ToString();
                            if (result.Contains(",")) {
                                result = result.Split(',')[1];
                            }
                        }

                    }
                    rb.Dispose();
                }
                return result;
            } catch (System.Exception e) {
                return null;
            }
        }

        /// <summary>
        /// Filters on the layer name. Any status other than OK, as when nothing matches, gives an
        /// empty collection, while null means an exception was thrown.
        /// </summary>
        public static ObjectIdCollection GetEntitiesOnLayer(String layerName) {
            try {
                Document doc = Application.DocumentManager.MdiActiveDocument;
                Editor ed = doc.Editor;
                TypedValue[] filList = new TypedValue[1] { new TypedValue((int)DxfCode.LayerName, layerName)};
                SelectionFilter filter = new SelectionFilter(filList);
                PromptSelectionResult res =  ed.SelectAll(filter);
                if (res.Status == PromptStatus.OK)
                    return new ObjectIdCollection(res.Value.GetObjectIds());
                else
                    return new ObjectIdCollection();
            } catch (System.Exception e) {
                return null;
            }
        }

        /// <summary>
        /// Companion to getArrowHead: it returns the first comma field of the last 1000 entry, so
        /// "1234,5678" gives "1234". It disposes the buffer it is given.
        /// </summary>
        public static string getData(this ResultBuffer rb) {
            try {
                string result = null;
                if (rb != null) {
                    var rbenum = rb.GetEnumerator();
                    while (rbenum.MoveNext()) {
                        var item = rbenum.Current;
                        if (item.TypeCode == 1000) {
                            result = item.Value.ToString();
                            if (result.Contains(",")) {
                                result = result.Split(',')[0];
                            }
                        }

                    }
                    rb.Dispose();
                }
                return result;
            } catch (System.Exception e) {
                return null;
            }
        }

        public static Entity getHatchAttachedWith(Entity parent, Transaction acTrans) {
            try {
                Hatch hatch = null;
                // The first field is parsed as a long and used as the hatch's numeric object id. A
                // non-numeric value, a missing object or an object that is not a hatch all return
                // null.
                var ent = new ObjectId(new System.IntPtr(long.Parse(getData(parent.XData))));
                var item = AutoCADPojo.GetAutoCADEntity(ent, acTrans);
                if (item is Hatch) {
                    hatch = item as Hatch;
                }
                return hatch;
            } catch (System.AccessViolationException e) {
                return null;
            } catch (System.Exception e) {
                return null;
            }
        }

        /// <summary>
        /// Looks up the leader whose id is the second field of the parent's XData and hides it. The
        /// change is kept only if the caller commits its transaction.
        /// </summary>
        public static void hideAttachedArrow(Entity parent, Transaction acTrans) {
            try {
                var attachObjectToBeErased = getArrowHead(parent.XData);
                if (attachObjectToBeErased != null) {
                    var mleader = AutoCADPojo.GetAutoCADEntity(getArrowHead(parent.XData), acTrans) as MLeader;
                    mleader.Visible = false;
                }
            } catch (System.Exception e) {

            }
        }

        /// <summary>
        /// Reverses hideAttachedArrow by making the same leader visible again.
        /// </summary>
        public static void showAttachedArrow(Entity parent, Transaction acTrans) {
            try {
                var attachObjectToBeErased = getArrowHead(parent.XData);
                if (attachObjectToBeErased != null) {
                    var mleader = AutoCADPojo.GetAutoCADEntity(getArrowHead(parent.XData), acTrans) as MLeader;
                    mleader.Visible = true;
                }
            } catch (System.Exception e) {

            }
        }

        public static void RemoveLeader() {

        }
    }
}
