/*
 * Runs a step-by-step panel flow over the component model of the active AutoCAD document. Run sets
 * up the shared PelneRenForAutoCADDocument and opens the welcome stage. GoToNext and GoToBack map
 * each stage to its neighbour and call GoToStage, which records the stage and places that stage's
 * editor in the palette. GoToEdit opens a grid editor for a stage. The DataTable behind that grid
 * comes from CreateTable, which fills it from the document's component containers with one
 * Populate helper per kind. Those tables define the column names and the EntityID and component
 * cells that EditComponentModel reads back when saving edits.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Forms;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using AutoCADPelneren.Comms;
using AutoCADPelneren.Model;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using DataTable = System.Data.DataTable;
using System.Windows.Controls;
using AutoCADPelneren.Utility;
using AutoCADPelneren.Forms;
using AutoCADPelneren.Forms.Editors;
using MessageBox = System.Windows.MessageBox;

namespace AutoCADPelneren
{
    /// <summary>
    /// All state is static, so the current stage and the last editor are shared by every caller in
    /// the process.
    /// </summary>
    public static class Wizard
    {
        #region Variables
        /// <summary>
        /// Holds the editor built by the most recent GoToStage call; each stage change replaces it.
        /// </summary>
        static System.Windows.Controls.UserControl compEdit;
        #endregion

        #region Events
        public delegate void RefreshPanel();
        /// <summary>
        /// Raised by Refresh with no arguments; each subscriber decides what to redraw.
        /// </summary>
        public static event RefreshPanel PelneRenForAutoCADRefresh;
        /// <summary>
        /// The last stage entered through GoToStage. GoToCurrentStage reopens it, and finishing
        /// Export resets it to Welcome.
        /// </summary>
        private static Stage m_currentStage;
        #endregion

        #region Events
        /// <summary>
        /// Get active document's unit
        /// </summary>
        /// <returns>return Active Document Unit</returns>
        public static string GetPresentUnitForLength()
        {
            // Reads the drawing's INSUNITS setting, so the result follows whichever document is
            // active at the moment of the call.
            var activeDocumentUnit = GetUnitValue(Application.DocumentManager.MdiActiveDocument.Database.Insunits);
            return activeDocumentUnit;
        }

        /// <summary>
        /// Get Unit Value
        /// </summary>
        /// <param name="unitValue">Unit code of current document</param>
        /// <returns>unit name</returns>
        public static string GetUnitValue(UnitsValue unitValue)
        {
            try
            {
                string unitName = null;
                // Maps each enum value to its member name; for example, UnitsValue.Feet gives
                // "Feet". A value with no case here leaves unitName null, and null is returned.
                switch (unitValue)
                {
                    case UnitsValue.Angstroms:
                        unitName = "Angstroms";
                        break;
                    case UnitsValue.Astronomical:
                        unitName = "Astronomical";
                        break;
                    case UnitsValue.Centimeters:
                        unitName = "Centimeters";
                        break;
                    case UnitsValue.Decimeters:
                        unitName = "Decimeters";
                        break;
                    case UnitsValue.Dekameters:
                        unitName = "Dekameters";
                        break;
                    case UnitsValue.Feet:
                        unitName = "Feet";
                        break;
                    case UnitsValue.Gigameters:
                        unitName = "Gigameters";
                        break;
                    case UnitsValue.Hectometers:
                        unitName = "Hectometers";
                        break;
                    case UnitsValue.Inches:
                        unitName = "Inches";
                        break;
                    case UnitsValue.Kilometers:
                        unitName = "Kilometers";
                        break;
                    case UnitsValue.LightYears:
                        unitName = "LightYears";
                        break;
                    case UnitsValue.Meters:
                        unitName = "Meters";
                        break;
                    case UnitsValue.MicroInches:
                        unitName = "MicroInches";
                        break;
                    case UnitsValue.Microns:
                        unitName = "Microns";
                        break;
                    case UnitsValue.Miles:
                        unitName = "Miles";
                        break;
                    case UnitsValue.Millimeters:
                        unitName = "Millimeters";
                        break;
                    case UnitsValue.Mils:
                        unitName = "Mils";
                        break;
                    case UnitsValue.Nanometers:
                        unitName = "Nanometers";
                        break;
                    case UnitsValue.Parsecs:
                        unitName = "Parsecs";
                        break;
                    case UnitsValue.Undefined:
                        unitName = "Undefined";
                        break;
                    case UnitsValue.Yards:
                        unitName = "Yards";
                        break;
                }
                return unitName;
            }
            catch (Exception exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Populate data table for baffle
        /// </summary>
        /// <param name="dataTable"></param>
        static void PopulateBafle(DataTable dataTable)
        {
            try
            {
                // Adds one column on top of the four base columns from CreateTable and keeps
                // Height, so baffles show both a height and an open area.
                dataTable.Columns.Add("% Open Area", typeof(double));
                foreach (PelneRenForAutoCADBaffle comp in PelneRenForAutoCADDocument.Doucument.BaffleContainer)
                {
                    DataRow newRow = dataTable.NewRow();
                    newRow["Name"] = comp.Name;
                    // The grid height is the Y extent. With BoundsMin.Y 0 and BoundsMax.Y 3 the
                    // cell shows 3, and saving writes BoundsMin.Y plus the new value back to
                    // BoundsMax.Y.
                    newRow["Height"] = comp.BoundsMax.Y - comp.BoundsMin.Y;
                    newRow["% Open Area"] = comp.PercentOpenArea;
                    newRow["EntityID"] = comp.EntityID;
                    newRow["PelneRenForAutoCADComponent"] = comp;
                    dataTable.Rows.Add(newRow);
                }
            }
            catch (Exception exception)
            {
            }
        }
        static void PopulateTileRow(DataTable dataTable)
        {
            try
            {
                dataTable.Columns.Add("% Open Area", typeof(double));
                // With Height removed, tile rows are edited only by name and open area.
                // EditComponentModel skips the Height read for tile rows to match.
                dataTable.Columns.Remove("Height");
                foreach (PelneRenForAutoCADTileRow comp in PelneRenForAutoCADDocument.Doucument.TileRowContainer)
                {
                    DataRow newRow = dataTable.NewRow();
                    newRow["Name"] = comp.Name;
                    newRow["% Open Area"] = comp.PercentOpenArea;
                    newRow["EntityID"] = comp.EntityID; ;
                    newRow["PelneRenForAutoCADComponent"] = comp;
                    dataTable.Rows.Add(newRow);
                }
            }
            catch (Exception exception)
            {
            }
        }
        static void PopulatePDU(DataTable dataTable)
        {
            try
            {
                DataColumn newColumn = new DataColumn();
                newColumn.ColumnName = "Load (W)";
                newColumn.DataType = typeof(double);
                dataTable.Columns.Add(newColumn);
                foreach (PelneRenForAutoCADPDU comp in PelneRenForAutoCADDocument.Doucument.PDUContainer)
                {
                    DataRow newRow = dataTable.NewRow();
                    newRow["Name"] = comp.Name;
                    newRow["Height"] = comp.BoundsMax.Y - comp.BoundsMin.Y;
                    // HeatLoad fills the "Load (W)" cell that updatePdu parses back when the row
                    // is saved.
                    newRow["Load (W)"] = comp.HeatLoad;
                    newRow["EntityID"] = comp.EntityID;
                    newRow["PelneRenForAutoCADComponent"] = comp;
                    dataTable.Rows.Add(newRow);
                }
            }
            catch (Exception exception)
            {
            }
        }
        static void PopulateCRAC(DataTable dataTable)
        {
            try
            {
                dataTable.Columns.Add("Capacity (W)", typeof(double));
                // Flow Type cells hold the enum's ToString text, so they read as names rather than
                // numbers.
                dataTable.Columns.Add("Flow Type", typeof(string));
                foreach (PelneRenForAutoCADCRAC comp in PelneRenForAutoCADDocument.Doucument.CracContainer)
                {
                    DataRow newRow = dataTable.NewRow();
                    newRow["Name"] = comp.Name;
                    newRow["Height"] = comp.BoundsMax.Y - comp.BoundsMin.Y;
                    newRow["Capacity (W)"] = comp.CracCoolingCapacity;
                    newRow["Flow Type"] = comp.CracFlow.ToString();
                    newRow["EntityID"] = comp.EntityID;
                    newRow["PelneRenForAutoCADComponent"] = comp;
                    dataTable.Rows.Add(newRow);
                }
            }
            catch (Exception exception)
            {
            }
        }
        static void PopulateRackRow(DataTable dataTable)
        {
            try
            {
                // Rack rows and their racks share this one table. Load and Flow Direction are
                // filled for racks, and Qty is filled for rack rows.
                DataColumn newColumn = new DataColumn();
                newColumn.ColumnName = "Load (W)";
                newColumn.DataType = typeof(double);
                dataTable.Columns.Add(newColumn);
                dataTable.Columns.Add("Flow Direction", typeof(string));
                dataTable.Columns.Add("Qty", typeof(double));
                foreach (PelneRenForAutoCADRackRow comp in PelneRenForAutoCADDocument.Doucument.RackRowContainer)
                {
                    DataRow newRow = dataTable.NewRow();
                    newRow["Name"] = comp.Name;
                    newRow["EntityID"] = comp.EntityID;
                    // A rack-row entry fills only Name, EntityID, Qty and its component, leaving
                    // Height and Load as DBNull.
                    newRow["Qty"] = comp.RackCount;
                    newRow["PelneRenForAutoCADComponent"] = comp;
                    dataTable.Rows.Add(newRow);
                    // Each rack row's racks follow it directly, so the table reads as a parent
                    // then its children, for example Row A, Rack A1, Rack A2, Row B.
                    foreach (PelneRenForAutoCADRack rack in comp.Racks)
                    {
                        DataRow newRack = dataTable.NewRow();
                        newRack["Name"] = rack.Name;
                        newRack["Height"] = rack.BoundsMax.Y - rack.BoundsMin.Y;
                        newRack["Load (W)"] = rack.HeatLoad;
                        newRack["Flow Direction"] = rack.FlowDirection.ToString();
                        newRack["EntityID"] = rack.EntityID;
                        newRack["PelneRenForAutoCADComponent"] = rack;
                        dataTable.Rows.Add(newRack);
                    }
                }
            }
            catch (Exception exception)
            {
            }
        }

        static void PopulateGeneric(DataTable dataTable)
        {
            try
            {
                #region Room
                // The room always comes first and gets exactly one row, taken from the shared room
                // instance.
                DataRow roomRow = dataTable.NewRow();
                roomRow["Name"] = PelneRenForAutoCADRoom.Instance().Name;
                roomRow["Height"] = PelneRenForAutoCADRoom.Instance().BoundsMax.Y - PelneRenForAutoCADRoom.Instance().BoundsMin.Y;
                roomRow["EntityID"] = PelneRenForAutoCADRoom.Instance().EntityID;
                roomRow["PelneRenForAutoCADComponent"] = PelneRenForAutoCADRoom.Instance();
                dataTable.Rows.Add(roomRow);
                #endregion

                #region Rack Rows
                // The remaining kinds follow in a fixed order: rack rows, CRACs, PDUs, tile rows,
                // then baffles. They use only the four base columns, and racks inside rack rows
                // are not listed separately here.
                foreach (PelneRenForAutoCADRackRow comp in PelneRenForAutoCADDocument.Doucument.RackRowContainer)
                {
                    DataRow newRow = dataTable.NewRow();
                    newRow["Name"] = comp.Name;
                    newRow["Height"] = comp.BoundsMax.Y - comp.BoundsMin.Y;
                    newRow["EntityID"] = comp.EntityID;
                    newRow["PelneRenForAutoCADComponent"] = comp;
                    dataTable.Rows.Add(newRow);
                }
                #endregion

                #region CRAC
                foreach (PelneRenForAutoCADCRAC comp in PelneRenForAutoCADDocument.Doucument.CracContainer)
                {
                    DataRow newRow = dataTable.NewRow();
                    newRow["Name"] = comp.Name;
                    newRow["Height"] = comp.BoundsMax.Y - comp.BoundsMin.Y;
                    newRow["EntityID"] = comp.EntityID;
                    newRow["PelneRenForAutoCADComponent"] = comp;
                    dataTable.Rows.Add(newRow);
                }
                #endregion

                #region PDU
                foreach (PelneRenForAutoCADPDU comp in PelneRenForAutoCADDocument.Doucument.PDUContainer)
                {
                    DataRow newRow = dataTable.NewRow();
                    newRow["Name"] = comp.Name;
                    newRow["Height"] = comp.BoundsMax.Y - comp.BoundsMin.Y;
                    newRow["EntityID"] = comp.EntityID;
                    newRow["PelneRenForAutoCADComponent"] = comp;
                    dataTable.Rows.Add(newRow);
                }
                #endregion
                #region TileRow
                foreach (PelneRenForAutoCADTileRow comp in PelneRenForAutoCADDocument.Doucument.TileRowContainer)
                {
                    DataRow newRow = dataTable.NewRow();
                    newRow["Name"] = comp.Name;
                    newRow["Height"] = comp.BoundsMax.Y - comp.BoundsMin.Y;
                    newRow["EntityID"] = comp.EntityID;
                    newRow["PelneRenForAutoCADComponent"] = comp;
                    dataTable.Rows.Add(newRow);
                }
                #endregion
                #region Baffle
                foreach (PelneRenForAutoCADBaffle comp in PelneRenForAutoCADDocument.Doucument.BaffleContainer)
                {
                    DataRow newRow = dataTable.NewRow();
                    newRow["Name"] = comp.Name;
                    newRow["Height"] = comp.BoundsMax.Y - comp.BoundsMin.Y;
                    newRow["EntityID"] = comp.EntityID;
                    newRow["PelneRenForAutoCADComponent"] = comp;
                    dataTable.Rows.Add(newRow);
                }
                #endregion
            }
            catch (Exception exception)
            {
            }
        }
        /// <summary>
        /// Run Wizard
        /// </summary>
        public static void Run()
        {
            try
            {
                var acadDocument = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                // The shared document model must be set up for the active drawing before any stage
                // editor or table reads from it.
                PelneRenForAutoCADDocument.Intialized(acadDocument);
                GoToStage(Stage.Welcome);
            }
            catch (Exception exception)
            {
            }
        }
        /// <summary>
        /// Create Data Table based on component type
        /// </summary>
        /// <param name="type">type of component</param>
        /// <returns>Collection of component</returns>
        public static DataTable CreateTable(ComponentTypes type = ComponentTypes.Component)
        {
            try
            {
                // Every table starts with these four columns; the Populate helpers then add
                // kind-specific columns and the rows.
                DataTable dataTable = new DataTable();
                dataTable.Columns.Add("EntityID", typeof(string));
                // The cell holds the component object itself, so an edit made through the row
                // changes the same instance the document's containers hold.
                dataTable.Columns.Add("PelneRenForAutoCADComponent", typeof(PelneRenForAutoCADComponent));
                dataTable.Columns.Add("Name", typeof(string));
                dataTable.Columns.Add("Height", typeof(double));
                // With no argument the type is Component, which builds the generic list of all
                // kinds of component.
                switch (type)
                {
                    case ComponentTypes.RackRow:
                        PopulateRackRow(dataTable);
                        break;
                    case ComponentTypes.CRAC:
                        PopulateCRAC(dataTable);
                        break;
                    case ComponentTypes.PDU:
                        PopulatePDU(dataTable);
                        break;
                    case ComponentTypes.TileRow:
                        PopulateTileRow(dataTable);
                        break;
                    case ComponentTypes.Block:
                        PopulateBlock(dataTable);
                        break;
                    case ComponentTypes.Baffle:
                        break;
                    case ComponentTypes.Component:
                        PopulateGeneric(dataTable);
                        break;
                }
                return dataTable;
            }
            catch (Exception exception)
            {
                return null;
            }
        }

        private static void PopulateBlock(DataTable dataTable)
        {
            try
            {
                // Blocks use only the base columns, so their Name and Height are what the grid
                // shows.
                foreach (PelneRenForAutoCADRectangularBlock comp in PelneRenForAutoCADDocument.Doucument.RectangularBlockContainer)
                {
                    DataRow newRow = dataTable.NewRow();
                    newRow["Name"] = comp.Name;
                    newRow["Height"] = comp.BoundsMax.Y - comp.BoundsMin.Y;
                    newRow["EntityID"] = comp.EntityID;
                    newRow["PelneRenForAutoCADComponent"] = comp;
                    dataTable.Rows.Add(newRow);
                }
            }
            catch (Exception exception)
            {
            }
        }

        /// <summary>
        /// Move to next stage
        /// </summary>
        /// <param name="stage">stage</param>
        public static void GoToNext(Stage stage)
        {
            try
            {
                // Forward order is Room, RackRow, CRAC, PDU, TileRow, Block, then Export. Baffle
                // also moves to Export, while Export and unmatched stages stay where they are.
                switch (stage)
                {
                    case Stage.Room:
                        GoToStage(Stage.RackRow);
                        break;
                    case Stage.RackRow:
                        GoToStage(Stage.CRAC);
                        break;
                    case Stage.CRAC:
                        GoToStage(Stage.PDU);
                        break;
                    case Stage.PDU:
                        GoToStage(Stage.TileRow);
                        break;
                    case Stage.TileRow:
                        GoToStage(Stage.Block);
                        break;
                    case Stage.Block:
                        GoToStage(Stage.Export);
                        break;
                    case Stage.Baffle:
                        GoToStage(Stage.Export);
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
        /// Move to previous stage
        /// </summary>
        /// <param name="stage">stage</param>
        public static void GoToBack(Stage stage)
        {
            try
            {
                // The reverse order mirrors GoToNext. Export and Baffle both step back to Block,
                // and Room has no earlier stage.
                switch (stage)
                {
                    case Stage.Room:
                        break;
                    case Stage.RackRow:
                        GoToStage(Stage.Room);
                        break;
                    case Stage.CRAC:
                        GoToStage(Stage.RackRow);
                        break;
                    case Stage.PDU:
                        GoToStage(Stage.CRAC);
                        break;
                    case Stage.TileRow:
                        GoToStage(Stage.PDU);
                        break;
                    case Stage.Block:
                        GoToStage(Stage.TileRow);
                        break;
                    case Stage.Baffle:
                        GoToStage(Stage.Block);
                        break;
                    case Stage.Export:
                        GoToStage(Stage.Block);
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
        /// Go to specific stage
        /// </summary>
        /// <param name="stage">stage</param>
        public static void GoToStage(Stage stage)
        {
            try
            {
                // Starting with an empty control means stages without an editor, such as Baffle or
                // an unmatched value, still put a blank panel in the palette.
                compEdit = new System.Windows.Controls.UserControl();
                // Clears the drawing selection, so nothing chosen on the old stage carries into
                // the new one.
                SelectionModel.RemoveAllSelection();
                // The stage is recorded before its editor is built, so GoToCurrentStage returns
                // here even if building the editor throws.
                m_currentStage = stage;
                switch (stage)
                {
                    case Stage.Room:
                        compEdit = new RoomEditor();
                        break;
                    case Stage.RackRow:
                        compEdit = new RackRowEditor();
                        break;
                    case Stage.CRAC:
                        compEdit = new CRACEditor();
                        break;
                    case Stage.PDU:
                        compEdit = new PDUEditor();
                        break;
                    case Stage.TileRow:
                        compEdit = new TileEditor();
                        break;
                    case Stage.Block:
                        compEdit = new BlockEditor();
                        break;
                    case Stage.Baffle:
                        break;
                    case Stage.Export:
                        // Export opens the unit dialog modally instead of a palette. After the
                        // dialog closes, the stage falls back to Welcome and the palette is not
                        // touched.
                        var unitEditor = new UnitSystemEditor();
                        unitEditor.ShowDialog();
                        m_currentStage = Stage.Welcome;
                        return;
                    case Stage.Welcome:
                        compEdit = new WelcomePage();
                        break; ;
                    default:
                        break;
                }
                // Adds the panel under the name "Edit", the same name GoToEdit uses for its grid.
                Pallete.AddPallete(compEdit, "Edit");
            }
            catch (Exception exception)
            {
            }
        }

        /// <summary>
        /// Go to edit component with the passing stage
        /// </summary>
        /// <param name="stage">stage</param>
        public static void GoToEdit(Stage stage)
        {
            try
            {
                // Loads a grid of the stage's components, passing the matching CreateTable type
                // along with the stage that EditComponentModel uses to choose its per-stage
                // update.
                var compEditor = new EditComponent();
                switch (stage)
                {
                    // Room has no grid, so the method returns before anything is shown.
                    case Stage.Room:
                        return;
                    case Stage.RackRow:
                        compEditor.Load(ComponentTypes.RackRow, stage);
                        break;
                    case Stage.CRAC:
                        compEditor.Load(ComponentTypes.CRAC, stage);
                        break;
                    case Stage.PDU:
                        compEditor.Load(ComponentTypes.PDU, stage);
                        break;
                    case Stage.TileRow:
                        compEditor.Load(ComponentTypes.TileRow, stage);
                        break;
                    case Stage.Block:
                        compEditor.Load(ComponentTypes.Block, stage);
                        break;
                    case Stage.Baffle:
                        compEditor.Load(ComponentTypes.Baffle, stage);
                        break;
                    case Stage.Export:
                        // Export shows its own panel under the name "Export" instead of a grid.
                        Export export = new Export();
                        Pallete.AddPallete(export, "Export");
                        return;
                }
                Pallete.AddPallete(compEditor, "Edit");
            }
            catch (Exception exception)
            {
            }
        }

        /// <summary>
        /// Goto current stage
        /// </summary>
        public static void GoToCurrentStage()
        {
            // Rebuilds the editor for the stage entered last, which also clears the selection
            // again.
            GoToStage(m_currentStage);
        }

        /// <summary>
        /// Refresh
        /// </summary>
        public static void Refresh()
        {
            try
            {
                // Calls each subscriber in turn. An exception from one subscriber ends the call
                // here, so the subscribers after it are skipped.
                PelneRenForAutoCADRefresh();
            }
            catch (Exception exception)
            {
            }
        }
        #endregion
    }
}
