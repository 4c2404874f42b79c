/*
 * WPF panel that edits rack rows in an AutoCAD drawing. It fills two flow-direction combos and
 * pushes the current count, height, heat load and directions into the static duplicate settings on
 * CreateModeCommand, which the creation commands read. It lists rack-row table rows from Wizard in
 * a grid and mirrors grid selection into the drawing. Load subscribes to
 * CreateModeCommand.ObjectCreated so the grid rebuilds when a rack or rack row is created, and
 * Unloaded unsubscribes. Erase removes the selected rows, and for a rack row it first removes
 * every rack it owns. resetFlag keeps count changes made by resetCounter from re-running the count
 * handler's side effects.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using AutoCADPelneren.Comms;
using AutoCADPelneren.Model;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Internal;

namespace AutoCADPelneren.Forms.Editors
{
    /// <summary>
    /// Interaction logic for RackRowEditor.xaml
    /// </summary>
    public partial class RackRowEditor : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Whether rack-row components are currently shown; Load resyncs it from HideComponent, and
        /// hideRackOverlay_Click flips it after each hide or show.
        /// </summary>
        private bool m_Visible = true;
        /// <summary>
        /// True only while resetCounter runs, so that setting the count back to 1 does not make the
        /// ValueChanged handler push settings or redefine the previous rack row.
        /// </summary>
        private bool resetFlag = false;
        public RackRowEditor()
        {
            InitializeComponent();
            // The primary list must be filled and selected before the next call, because
            // computeFlowDirectionForMultipleRackRow returns early when nothing is selected.
            cmbFlowDirection.ItemsSource = getFlowType();
            cmbFlowDirection.SelectedIndex = 0;

            // With index 0 (Negative_X) selected, the rack-row direction combo gets Negative_Y and
            // Positive_Y.
            computeFlowDirectionForMultipleRackRow();
            // Content holds the label text, so += appends the unit, giving for example "Height
            // (m)" when the unit is m.
            lblHeight.Content += " (" + Wizard.GetPresentUnitForLength() + ")";
        }

        #region events 

        /// <summary>
        /// The second direction is always perpendicular to the first: an X flow offers only Y
        /// directions and a Y flow only X directions. Values are compared through their ToString
        /// names, and the selection is reset to the first entry each time.
        /// </summary>
        private void computeFlowDirectionForMultipleRackRow()
        {
            if (cmbFlowDirection.SelectedValue == null)
                return;
            List<FlowDirectionType> flowtypes = new List<FlowDirectionType>();

            if (cmbFlowDirection.SelectedValue.ToString() == FlowDirectionType.Negative_X.ToString() || cmbFlowDirection.SelectedValue.ToString() == FlowDirectionType.Positive_X.ToString())
            {
                flowtypes.Add(FlowDirectionType.Negative_Y);
                flowtypes.Add(FlowDirectionType.Positive_Y);
            }
            else if (cmbFlowDirection.SelectedValue.ToString() == FlowDirectionType.Negative_Y.ToString() || cmbFlowDirection.SelectedValue.ToString() == FlowDirectionType.Positive_Y.ToString())
            {
                flowtypes.Add(FlowDirectionType.Positive_X);
                flowtypes.Add(FlowDirectionType.Negative_X);
            }

            cmbrackRowDirection.ItemsSource = flowtypes;
            cmbrackRowDirection.SelectedIndex = 0;
        }

        /// <summary>
        /// The order fixes the default, because the constructor selects index 0, which is
        /// Negative_X.
        /// </summary>
        private List<FlowDirectionType> getFlowType()
        {
            List<FlowDirectionType> flow = new List<FlowDirectionType>();
            flow.Add(FlowDirectionType.Negative_X);
            flow.Add(FlowDirectionType.Positive_X);
            flow.Add(FlowDirectionType.Negative_Y);
            flow.Add(FlowDirectionType.Positive_Y);

            return flow;
        }
        
        private void UserControl_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Hands focus back to the drawing view whenever the pointer leaves the panel.
            Autodesk.AutoCAD.Internal.Utils.SetFocusToDwgView();
        }
        #endregion

        #region private methods

        private void CreteDefaultComponent()
        {
            
        }
        #endregion

        /// <summary>
        /// Runs on every UserControl_Loaded. All exceptions are swallowed, so a failure part way
        /// through leaves the later steps, including the ObjectCreated subscription and the
        /// visibility sync, undone.
        /// </summary>
        public void Load()
        {
            try
            {
                ComponentTypes types = ComponentTypes.RackRow;
                Stage stage = Stage.RackRow;
                
                //highlighting in navigation control    
                commonEditor.navigationControl1.Higlight(stage);

                //refreshing the grid       
                gridViewer.ItemsSource = Wizard.CreateTable(types).DefaultView;
                gridViewer.InvalidateVisual();

                // Tells the geometry control which component type it is creating.
                createGeometry.compType = types;

                // Runs first, so the count read below is already back to 1 and LastGenerateRackRow
                // is cleared.
                resetCounter();
                // Non-positive entries fall back to 0 here, while setDefaultValues pushes nothing
                // unless both values are positive.
                double height = heightNumeric.Value > 0 ? heightNumeric.Value : 0.0;
                double heatLoad = heatLoadNumeric.Value > 0 ? heatLoadNumeric.Value : 0.0;
                // Convert.ToInt16 rounds to the nearest whole number with ties going to even, so a
                // height of 2.5 becomes 2 and 3.5 becomes 4; a height above 32767 throws and is
                // swallowed by the catch.
                PelneRenForAutoCADRackRow rackrow = new PelneRenForAutoCADRackRow(Convert.ToInt16(rackRowCountNumeric.Value), 
                    Convert.ToInt16(height), 
                    heatLoad, (FlowDirectionType)cmbFlowDirection.SelectedItem);
                CreateModeCommand.DuplicateTheComponentValues = rackrow;

                int count = 0;
                // The count's text must parse as a whole number, so 3 passes; a fractional value
                // leaves DuplicateCopy and DuplicateFlowDirection as they were.
                if (Int32.TryParse(rackRowCountNumeric.Value.ToString(), out count))
                {
                    CreateModeCommand.DuplicateCopy = count;
                    CreateModeCommand.DuplicateFlowDirection = (FlowDirectionType)cmbrackRowDirection.SelectedItem;
                }

                // The handler is added on every Load and removed on Unloaded, so a control loaded
                // again receives ObjectCreated once.
                CreateModeCommand.ObjectCreated += CreateModeCommand_ObjectCreated;
                // Resyncs the toggle state with the drawing, so the next hide/show click acts on
                // the real visibility.
                if (HideComponent.ComponetVisible(ComponentTypes.RackRow))
                {                   
                    m_Visible = true;
                }
                else
                {                    
                    m_Visible = false;
                }
            }
            catch (Exception)
            {
            }
        }
        
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Load();
        }

        /// <summary>
        /// Rebuilds the grid from the table of the given component type.
        /// </summary>
        public void ComponentEditor_refreshGrid(ComponentTypes types)
        {
            try
            {
                gridViewer.ItemsSource = Wizard.CreateTable(types).DefaultView; 
            }
            catch (Exception)
            {
            }
        }
        
        private void editGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Wizard.GoToEdit(Stage.RackRow); 
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Takes column 0 of each selected row as an entity id and selects those entities in the
        /// drawing. A non-string value in that column adds a null id.
        /// </summary>
        private void gridViewer_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (gridViewer.SelectedItems.Count > 0)
                {
                    try
                    {
                        List<string> entityids = new List<string>();
                        foreach (DataRowView row in gridViewer.SelectedItems)
                        {
                            if (row == null)
                                continue;
                            string entity = (row.Row.ItemArray[0]) as string;
                            entityids.Add(entity);
                        }

                        SelectionModel.SelectObject(entityids);                  
                    }
                    catch (Exception)
                    {

                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Hides the id, SS# and component-object columns; they stay in the table because
        /// selection, erase and row styling read them.
        /// </summary>
        private void gridViewer_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                DataGrid grid = sender as DataGrid;
                if (grid != null)
                {
                    foreach (DataGridColumn column in grid.Columns)
                    {
                        if (column.Header.ToString() == "EntityID" || column.Header.ToString() == "SS#")
                        {
                            column.Visibility = Visibility.Collapsed;
                        }
                        if (column.Header.ToString() == "PelneRenForAutoCADComponent" || column.Header.ToString() == "SS#")
                        {
                            column.Visibility = Visibility.Collapsed;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Repeats the column hiding on each row load. Column 1 holds the component object: rows
        /// whose object is a rack row are disabled and greyed, while rack rows and any other
        /// objects stay enabled.
        /// </summary>
        private void gridViewer_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                DataGrid grid = sender as DataGrid;
                if (grid != null)
                {

                    foreach (DataGridColumn column in grid.Columns)
                    {
                        if (column.Header.ToString() == "EntityID" || column.Header.ToString() == "SS#")
                        {
                            column.Visibility = Visibility.Collapsed;
                        }
                        if (column.Header.ToString() == "PelneRenForAutoCADComponent" || column.Header.ToString() == "SS#")
                        {
                            column.Visibility = Visibility.Collapsed;
                        }
                    }

                    if(e.Row.Item is DataRowView)
                    {
                        DataRowView row = (DataRowView)Convert.ChangeType(e.Row.Item, typeof(DataRowView));

                        PelneRenForAutoCADComponent comp = (row.Row.ItemArray[1]) as PelneRenForAutoCADComponent;

                        if (comp is PelneRenForAutoCADRackRow)
                        {
                            e.Row.IsEnabled = false;
                            e.Row.Background = System.Windows.Media.Brushes.DarkGray;
                        }
                    }
                    
                }
            }
            catch (Exception)
            {
            }
        }
        
        /// <summary>
        /// Same rebuild as in Load, fixed to the rack-row table.
        /// </summary>
        public void RefreshPanel()
        {
            try
            {
                gridViewer.ItemsSource = Wizard.CreateTable(ComponentTypes.RackRow).DefaultView;
                gridViewer.InvalidateVisual();
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Pairs with the subscription in Load and clears the drawing selection made from the grid.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            CreateModeCommand.ObjectCreated -= CreateModeCommand_ObjectCreated;
            SelectionModel.RemoveAllSelection();
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            ActivateModeCommand.Instance().Run();
        }

        private void editRackRow_Click(object sender, RoutedEventArgs e)
        {
            Wizard.GoToEdit(Stage.RackRow);
            resetCounter();
        }

        /// <summary>
        /// Toggles visibility of every rack-row component and keeps m_Visible in step for the next
        /// click.
        /// </summary>
        private void hideRackOverlay_Click(object sender, RoutedEventArgs e)
        {
            if (m_Visible)
            {
                HideComponent.HideComponentOfType(ComponentTypes.RackRow);
                m_Visible = false;
            }
            else
            {
                HideComponent.ShowComponentOfType(ComponentTypes.RackRow);
                m_Visible = true;
            }
        }

        /// <summary>
        /// Pushes the template rack row, direction and copy count only when the count parses as an
        /// integer and both height and heat load are above 0; for example, a height of 0 keeps the
        /// previous settings with no message. A non-integer count shows a message.
        /// </summary>
        private void setDefaultValues()
        {
            try
            {
                int count = 0;
                if (Int32.TryParse(rackRowCountNumeric.Value.ToString(), out count))
                {
                    if (heightNumeric.Value >0 && heatLoadNumeric.Value > 0)
                    {
                        PelneRenForAutoCADRackRow rackrow = new PelneRenForAutoCADRackRow(Convert.ToInt16(rackRowCountNumeric.Value), 
                            Convert.ToInt16(heightNumeric.Value), 
                            (double)heatLoadNumeric.Value, 
                            (FlowDirectionType)cmbFlowDirection.SelectedItem);
                        CreateModeCommand.DuplicateTheComponentValues = rackrow;
                        CreateModeCommand.DuplicateFlowDirection = (FlowDirectionType)cmbrackRowDirection.SelectedItem;
                        CreateModeCommand.DuplicateCopy = count;

                    }
                }
                else
                {
                    MessageBox.Show("Value can't be non integer");
                }
            }
            catch (Exception)
            {
            }
        } // set default values

        /// <summary>
        /// Public so it can be attached to CreateModeCommand.ObjectCreated; only racks and rack
        /// rows trigger a rebuild of the rack-row grid.
        /// </summary>
        public void CreateModeCommand_ObjectCreated(PelneRenForAutoCADComponent comp)
        {
            try
            {
                if (comp is PelneRenForAutoCADRack || comp is PelneRenForAutoCADRackRow)
                {
                    gridViewer.ItemsSource = Wizard.CreateTable(ComponentTypes.RackRow).DefaultView;
                    gridViewer.InvalidateVisual();
                }
            }
            catch (Exception)
            {
            }
        }

        private void heightNumeric_MouseLeave(object sender, MouseEventArgs e)
        {
            setDefaultValues();
        }

        private void heatLoadNumeric_MouseLeave(object sender, MouseEventArgs e)
        {
            setDefaultValues();
        }

        private void cmbFlowDirection_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            computeFlowDirectionForMultipleRackRow();
            setDefaultValues();
        }

        /// <summary>
        /// Clearing before adding means each right-click shows a single Erase item, not one more
        /// per click.
        /// </summary>
        private void gridViewer_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            rightClickContextMenu.Items.Clear();
            eraseMenu();
        }

        private void eraseMenu()
        {
            MenuItem eraseItem = new MenuItem();
            eraseItem.Header = "Erase";
            eraseItem.Click += Erase_Click;
            rightClickContextMenu.Items.Add(eraseItem);
        }

        /// <summary>
        /// Rows are collected first and deleted afterwards, because deleting a DataRowView during
        /// the loop would change SelectedItems while it is being enumerated.
        /// </summary>
        private void Erase_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                List<DataRowView> removedRows = new List<DataRowView>();
                foreach (DataRowView row in gridViewer.SelectedItems)
                {
                    if (row == null)
                        continue;

                    removedRows.AddRange(removeRow(row));
                }

                for (int i = 0; i < removedRows.Count; i++)
                {
                    DataRowView r = removedRows[i];
                    if (r == null)
                        continue;
                    r.Delete();
                }

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// A rack row is returned after the rows of its racks, so the grid loses both. Any other
        /// component has its entity, its attached components and its document entry removed.
        /// </summary>
        private List<DataRowView> removeRow(DataRowView row)
        {

            // "EntityId" is looked up by DataTable column name, which falls back to a
            // case-insensitive match, so it finds the column headed "EntityID".
            string entityid = row["EntityId"] as string;
            PelneRenForAutoCADComponent comp = row["PelneRenForAutoCADComponent"] as PelneRenForAutoCADComponent;

            if (comp is PelneRenForAutoCADRackRow)
            {
                List<DataRowView> rackrows = removeRackrow(comp as PelneRenForAutoCADRackRow);
                rackrows.Add(row);
                return rackrows;
            }
            else
            {
                EntityManager.RemoveEntity(entityid);
                PelneRenForAutoCADDocument.Doucument.RemovedAttachedComponentWith(comp);
                PelneRenForAutoCADDocument.Doucument.RemoveFromDocument(comp);
                return new List<DataRowView>() { row };
            }

        }

        /// <summary>
        /// Finds, for each rack, the first grid row whose column 0 equals the rack's EntityID;
        /// racks with no row are skipped. Each matched row goes back through removeRow, which
        /// removes the rack, and the counter is reset afterwards.
        /// </summary>
        private List<DataRowView> removeRackrow(PelneRenForAutoCADRackRow rackrow)
        {
            List<DataRowView> rows = new List<DataRowView>();
            foreach (PelneRenForAutoCADRack rack in rackrow.Racks)
            {

                foreach (DataRowView row in gridViewer.Items)
                {
                    if (row.Row.ItemArray[0].ToString() == rack.EntityID.ToString())
                    {
                        rows.Add(row);
                        break;
                    }
                }

            }
            foreach (DataRowView row in rows)
            {
                removeRow(row);
            }

            resetCounter();
            return rows;
        }

        /// <summary>
        /// Accepts 1 to 100; anything else shows a message and resets to 1, which fires this
        /// handler again with a valid value.
        /// </summary>
        private void rackRowCountNumeric_ValueChanged(object sender, ControlLib.ValueChangedEventArgs e)
        {
            if ( e.NewValue < 1 || e.NewValue > 100)
            {
                MessageBox.Show("Value can't be less then 1");
                rackRowCountNumeric.Value = 1;
            }
            else
            {
                if(resetFlag == false)
                {
                    setDefaultValues();
                    // An old value of 0 means the count is being set for the first time, so there
                    // is no previous rack row to redefine.
                    if (e.OldValue == 0) return;
                    // Applies the new count to the most recently generated rack row.
                    CreateModeCommand.Instance().reDefinedPreviousRackrow();
                }
                
            }
        }

        private void cmbrackRowDirection_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            setDefaultValues();
        }

        #region reset counter

        private void rackResetCountBtn_Click(object sender, RoutedEventArgs e)
        {
            resetCounter();
        }

        /// <summary>
        /// The flag is set before the count changes so the ValueChanged handler skips its work.
        /// setDefaultValues is then called directly to push a count of 1 with the current height,
        /// heat load and directions.
        /// </summary>
        private void resetCounter()
        {
            resetFlag = true;
            rackRowCountNumeric.Value = 1;
            CreateModeCommand.Instance().LastGenerateRackRow = null;
            setDefaultValues();
            resetFlag = false;
        }

        #endregion
    }
}
