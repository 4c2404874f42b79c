/*
 * Writes edits made in the component grid back into the drawing. Each update opens the active
 * document's database and starts a transaction. It turns the row's EntityID text into an ObjectId
 * and opens the entity for write through AutoCADPojo. It then lets the component object take the
 * new values, has EntityManager dump that object into the entity, and commits.
 * updateComponentValues copies the Height cell, then passes the row to one stage helper that
 * copies the one extra column that stage edits. The rows come from Wizard.CreateTable, so the cell
 * names read here must match the columns added there.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using AutoCADPelneren.Comms;
using AutoCADPelneren.Utility;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using System.Windows;

namespace AutoCADPelneren.Model
{
    /// <summary>
    /// Holds no state; every member is static and works on whichever document is active when it is
    /// called.
    /// </summary>
    public class EditComponentModel
    {
        /// <summary>
        /// Update Selected component
        /// </summary>
        /// <param name="rowView">DataSource</param>
        /// <param name="currentStage">Stage</param>
        public static void updateComponent(DataRowView rowView, Stage currentStage)
        {
            try
            {
                var row = rowView.Row;
                // EntityID is a text column holding the ObjectId's numeric value. A non-numeric
                // cell makes Convert.ToInt64 throw, and the catch below then reports it through
                // showNotUpdated.
                string id = row["EntityID"] as string;
                Document doc = Application.DocumentManager.MdiActiveDocument;
                Database db = doc.Database;
                Entity acadEntity = null;
                PelneRenForAutoCADComponent pelneRenForAutoCADComponent = null;
                using (Transaction acTrans = db.TransactionManager.StartTransaction())
                {
                    // An ObjectId wraps a native pointer that only has meaning in the current
                    // AutoCAD session, so the stored number must come from this session's drawing.
                    var objectId = new ObjectId(new IntPtr(Convert.ToInt64(id)));
                    // GetAutoCADEntity returns null rather than throwing when the id cannot be
                    // opened as an Entity.
                    acadEntity = AutoCADPojo.GetAutoCADEntity(objectId, acTrans);                 
                    pelneRenForAutoCADComponent = row["PelneRenForAutoCADComponent"] as PelneRenForAutoCADComponent;
                    // If the row holds no component object, nothing is written, but the empty
                    // transaction is still committed.
                    if (pelneRenForAutoCADComponent != null)
                    {
                        // The name is assigned first and then read back into the cell, so the grid
                        // shows the value the component holds after the assignment.
                        pelneRenForAutoCADComponent.Name = row["Name"] as string;
                        row["Name"] = pelneRenForAutoCADComponent.Name;
                        // The values must be in the component before the dump below, because
                        // DumpObjectIntoEnity writes the component as it stands into the entity.
                        updateComponentValues(rowView, pelneRenForAutoCADComponent, currentStage);
                        EntityManager.DumpObjectIntoEnity(acadEntity, pelneRenForAutoCADComponent);
                        // A rack also sits in a parent rack row, whose Racks list holds it. The
                        // parent is looked up and dumped into its own entity in the same
                        // transaction, so both entities are written by one commit.
                        if (pelneRenForAutoCADComponent is PelneRenForAutoCADRack)
                        {
                            var rackRow = PelneRenForAutoCADDocument.Doucument.FindRackRowParent(pelneRenForAutoCADComponent as PelneRenForAutoCADRack);
                            // This uses the string overload, which also returns null instead of
                            // throwing when the id is bad.
                            Entity parentEntity = AutoCADPojo.GetAutoCADEntity(rackRow.EntityID.ToString(), acTrans);
                            EntityManager.DumpObjectIntoEnity(parentEntity, rackRow);
                        }
                    }
                    // Nothing reaches the drawing until this commit. An exception before it
                    // disposes the transaction uncommitted, so every change made in this call is
                    // dropped together.
                    acTrans.Commit();
                }
            }
            catch (Exception exception)
            {
                // A failure anywhere above, including a bad id, ends up in a message box instead
                // of being thrown back to the grid.
                showNotUpdated(exception);
            }
        }

        /// <summary>
        /// Tells the user that an edit was not written to the drawing.
        /// </summary>
        private static void showNotUpdated(Exception exception)
        {
            // Shows the exception's own message after a fixed prefix. Multi-select updates call it
            // once per failing component, so several failures show several boxes.
            MessageBox.Show("The component could not be updated: " + exception.Message);
        }

        /// <summary>
        /// Update component data based on the stage
        /// </summary>
        /// <param name="rowView">DataSource</param>
        /// <param name="comp">PelneRenForAutoCAD component</param>
        /// <param name="currentStage">Stage</param>
        private static void updateComponentValues(DataRowView rowView, PelneRenForAutoCADComponent comp, Stage currentStage)
        {
            try
            {
                var row = rowView.Row;
                // Wizard.PopulateTileRow removes the Height column. Components whose Type is
                // "TileRow" therefore skip the Height read, which would throw for a column the row
                // does not have.
                if (!string.Equals(comp.Type, "TileRow"))
                {
                    if (row["Height"] != null)
                    {
                        double height = 0;
                        // An empty cell holds DBNull, whose text is empty, so TryParse fails and
                        // BoundsMax stays as it was. Parsing uses the current culture, so a
                        // decimal separator is read according to the machine's settings.
                        if (double.TryParse(row["Height"].ToString(), out height))
                        {
                            // The top Y is set from the base, so the extent equals the typed
                            // height. For example, with BoundsMin.Y 0.5, typing 2 gives 2.5.
                            comp.BoundsMax.Y = comp.BoundsMin.Y + height;
                        }
                    }
                }
                // Room and Export take only the Height change. Every other stage copies one more
                // column, after casting the component to that stage's type. The cast gives null
                // when the row holds another type. For example, in the rack-row table the rack-row
                // entries have empty Load cells, so their TryParse fails before the null is
                // reached.
                switch (currentStage)
                {
                    case Stage.Room:
                        break;
                    case Stage.RackRow:
                        updateRackRow(row, comp as PelneRenForAutoCADRack);
                        break;
                    case Stage.CRAC:
                        updateCrac(row, comp as PelneRenForAutoCADCRAC);
                        break;
                    case Stage.PDU:
                        updatePdu(row, comp as PelneRenForAutoCADPDU);
                        break;
                    case Stage.TileRow:
                        updateTileRow(row, comp as PelneRenForAutoCADTileRow);
                        break;
                    case Stage.Block:
                        updateBlock(row, comp as PelneRenForAutoCADRectangularBlock);
                        break;
                    case Stage.Baffle:
                        updateBaffle(row, comp as PelneRenForAutoCADBaffle);
                        break;
                    case Stage.Export:
                        break;
                    default:
                        break;
                }
            }
            catch (Exception exception)
            {
            }
        }

        /// <summary>
        /// Update Block
        /// </summary>
        /// <param name="row">DataSource</param>
        /// <param name="PelneRenForAutoCADRectangularBlock">PelneRenForAutoCAD Block</param>
        private static void updateBlock(DataRow row, PelneRenForAutoCADRectangularBlock PelneRenForAutoCADRectangularBlock)
        {
        }

        /// <summary>
        /// Update Baffle
        /// </summary>
        /// <param name="row">DataSource</param>
        /// <param name="PelneRenForAutoCADBaffle">PelneRenForAutoCAD Baffle</param>
        private static void updateBaffle(DataRow row, PelneRenForAutoCADBaffle PelneRenForAutoCADBaffle)
        {
            try
            {
                // Baffles and tile rows share the "% Open Area" column name, as set up by the
                // Populate helpers in Wizard.
                if (row["% Open Area"] != null)
                {
                    double percentOpenArea = 0;
                    if (double.TryParse(row["% Open Area"].ToString(), out percentOpenArea))
                    {
                        // The parsed number is stored as entered; a typed 25 stays 25 and is not
                        // turned into a fraction.
                        PelneRenForAutoCADBaffle.PercentOpenArea = percentOpenArea;
                    }
                }
            }
            catch (Exception exception)
            {
            }
        }

        /// <summary>
        /// Update Tile
        /// </summary>
        /// <param name="row">DataSource</param>
        /// <param name="PelneRenForAutoCADTileRow">PelneRenForAutoCAD TileRow</param>
        private static void updateTileRow(DataRow row, PelneRenForAutoCADTileRow PelneRenForAutoCADTileRow)
        {
            try
            {
                if (row["% Open Area"] != null)
                {
                    double percentOpenArea = 0;
                    if (double.TryParse(row["% Open Area"].ToString(), out percentOpenArea))
                    {
                        // This is the only value tile rows take from the grid, since their table
                        // has no Height column.
                        PelneRenForAutoCADTileRow.PercentOpenArea = percentOpenArea;
                    }
                }
            }
            catch (Exception exception)
            {
            }
        }

        /// <summary>
        /// Update PDU
        /// </summary>
        /// <param name="row">DataSource</param>
        /// <param name="PelneRenForAutoCADPDU">PelneRenForAutoCAD PDU</param>
        private static void updatePdu(DataRow row, PelneRenForAutoCADPDU PelneRenForAutoCADPDU)
        {
            try
            {
                if (row["Load (W)"] != null)
                {
                    double load = 0;
                    if (double.TryParse(row["Load (W)"].ToString(), out load))
                    {
                        // "Load (W)" maps to HeatLoad here, the same column and property that
                        // updateRackRow uses for racks.
                        PelneRenForAutoCADPDU.HeatLoad = load;
                    }
                }
            }
            catch (Exception exception)
            {
            }
        }

        /// <summary>
        /// Update CRAC
        /// </summary>
        /// <param name="row">DataSource</param>
        /// <param name="PelneRenForAutoCADCRAC">PelneRenForAutoCAD CRAC</param>
        private static void updateCrac(DataRow row, PelneRenForAutoCADCRAC PelneRenForAutoCADCRAC)
        {
            try
            {
                if (row["Capacity (W)"] != null)
                {
                    double cracCoolingCapacity = 0;
                    if (double.TryParse(row["Capacity (W)"].ToString(), out cracCoolingCapacity))
                    {
                        // "Capacity (W)" is stored in CracCoolingCapacity as entered, read back
                        // from the column that Wizard.PopulateCRAC fills.
                        PelneRenForAutoCADCRAC.CracCoolingCapacity = cracCoolingCapacity;
                    }
                }
            }
            catch (Exception exception)
            {
            }
        }

        /// <summary>
        /// Update RackRow
        /// </summary>
        /// <param name="row">DataSource</param>
        /// <param name="PelneRenForAutoCADRack">PelneRenForAutoCAD Rack</param>
        private static void updateRackRow(DataRow row,PelneRenForAutoCADRack PelneRenForAutoCADRack)
        {
            try
            {
                if (row["Load (W)"]!=null)
                {
                    double load = 0;                    
                    if (double.TryParse(row["Load (W)"].ToString(),out load))
                    {
                        // Rack-row entries in the same table leave this cell empty, so this line
                        // is reached only for rows whose cell holds a number.
                        PelneRenForAutoCADRack.HeatLoad = load;
                    }
                }                
            }
            catch (Exception exception)
            {
            }
        }

        /// <summary>
        /// Multi select update for Grid
        /// </summary>
        /// <param name="row">DataRow</param>
        /// <param name="entityIds">Collection of Ids</param>
        /// <param name="currentStage">current stage</param>
        public static void UpdateMultiComponent(DataRowView row, Dictionary<string, DataRowView> entityIds, Stage currentStage)
        {
            try
            {
                // The single edited row supplies the values, and each key names a selected entity
                // whose component receives them. For example, one Load typed for three selected
                // racks is written to all three. The name is not copied on this path.
                foreach (string id in entityIds.Keys)
                {
                    // A component that fails is reported, and the others are still updated.
                    try
                    {
                        Document doc = Application.DocumentManager.MdiActiveDocument;
                        Database db = doc.Database;
                        Entity acadEntity = null;
                        PelneRenForAutoCADComponent pelneRenForAutoCADComponent = null;
                        // Each entity gets its own transaction, so entities committed before a
                        // later failure keep their new values.
                        using (Transaction acTrans = db.TransactionManager.StartTransaction())
                        {
                            var objectId = new ObjectId(new IntPtr(Convert.ToInt64(id)));
                            acadEntity = AutoCADPojo.GetAutoCADEntity(objectId, acTrans);
                            // The data is dumped into the hatch tied to the entity; an entity that
                            // is already a Hatch is used as it is.
                            if (!(acadEntity is Hatch))
                            {
                                acadEntity = EntityManager.getHatchAttachedWith(acadEntity, acTrans);
                            }
                            // The component comes from the selected entity's own row, not from the
                            // edited row, which only provides the values.
                            pelneRenForAutoCADComponent = entityIds[id]["PelneRenForAutoCADComponent"] as PelneRenForAutoCADComponent;
                            updateComponentValues(row, pelneRenForAutoCADComponent, currentStage);
                            EntityManager.DumpObjectIntoEnity(acadEntity, pelneRenForAutoCADComponent);
                            acTrans.Commit();
                        }
                    }
                    catch (Exception exception)
                    {
                        showNotUpdated(exception);
                    }
                }
            }
            catch (Exception exception)
            {
            }
        }

        /// <summary>
        /// To Update Child entities when parent is entity selected
        /// </summary>
        /// <param name="row">DataSource</param>
        /// <param name="currentStage"></param>
        public static void updateChilComponentProperty(DataRow row, Stage currentStage)
        {
            try
            {
                string id = row["EntityID"] as string;
                Document doc = Application.DocumentManager.MdiActiveDocument;
                Database db = doc.Database;
                Entity acadEntity = null;
                PelneRenForAutoCADComponent pelneRenForAutoCADComponent = null;
                using (Transaction acTrans = db.TransactionManager.StartTransaction())
                {
                    var objectId = new ObjectId(new IntPtr(Convert.ToInt64(id)));
                    acadEntity = AutoCADPojo.GetAutoCADEntity(objectId, acTrans);                  
                    // No cell values are copied here; whatever the row's component object already
                    // holds is written to its entity as it is.
                    pelneRenForAutoCADComponent = row["PelneRenForAutoCADComponent"] as PelneRenForAutoCADComponent;
                    if (pelneRenForAutoCADComponent != null)
                    {
                        EntityManager.DumpObjectIntoEnity(acadEntity, pelneRenForAutoCADComponent);
                    }
                    acTrans.Commit();
                }
            }
            catch (Exception exception)
            {
            }
        }

        /// <summary>
        /// Update room
        /// </summary>
        public static void updateRoom()
        {
            try
            {
                Document doc = Application.DocumentManager.MdiActiveDocument;
                Database db = doc.Database;
                Entity acadEntity = null;                
                // The room is one shared instance, so its own EntityID picks the entity and no
                // grid row is needed.
                var id = PelneRenForAutoCADRoom.Instance().EntityID.ToString();
                using (Transaction acTrans = db.TransactionManager.StartTransaction())
                {
                    var objectId = new ObjectId(new IntPtr(Convert.ToInt64(id)));
                    acadEntity = AutoCADPojo.GetAutoCADEntity(objectId, acTrans);
                    var pelneRenForAutoCADComponent = PelneRenForAutoCADRoom.Instance() as PelneRenForAutoCADComponent;
                    if (pelneRenForAutoCADComponent!= null)
                    {
                        EntityManager.DumpObjectIntoEnity(acadEntity, pelneRenForAutoCADComponent);
                    }
                    acTrans.Commit();
                }
            }
            catch (Exception exception)
            {
            }
        }
    }
}
