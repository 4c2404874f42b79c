/*
 * Provides the CRAC panel. It lists existing CRACs in a grid built by Wizard.CreateTable. It also
 * keeps CreateModeCommand.DuplicateTheComponentValues filled with a template CRAC built from the
 * height, cooling capacity and flow type inputs. Load runs from the Loaded event and subscribes to
 * CreateModeCommand.ObjectCreated, so the grid is rebuilt after each new CRAC; Unloaded removes
 * that handler and clears the selection. Selecting rows passes their first-column hashes to
 * SelectionModel, and the context menu's Erase removes the chosen components from the document and
 * the entity manager before deleting their rows. m_Visible records whether the CRAC overlay is
 * shown and drives the hide/show toggle.
 */
using AutoCADPelneren.Comms;
using AutoCADPelneren.CustomControl;
using AutoCADPelneren.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace AutoCADPelneren.Forms.Editors
{
    /// <summary>
    /// Interaction logic for CRACEditor.xaml
    /// </summary>
    public partial class CRACEditor : UserControl
    {
        /// <summary>
        /// Current Visibility status of the CRAC Overlay
        /// </summary>
        private bool m_Visible = true;


        public CRACEditor()
        {
            InitializeComponent();

            cmbFlowType.ItemsSource = getFlowType();
            
            // Index 0 makes DownFlow, the first entry added by getFlowType, the starting choice
            // that Load and setDefaultValues later cast from SelectedItem.
            cmbFlowType.SelectedIndex = 0;
        }

        /// <summary>
        /// Get a list of flow types to fill the custom combo box
        /// </summary>
        private List<FlowType> getFlowType()
        {
            List<FlowType> types = new List<FlowType>();
            types.Add(FlowType.DownFlow);
            types.Add(FlowType.FrontFlow);
            types.Add(FlowType.UpFlow);
            return types;
        }

        /// <summary>
        /// Runs on every Loaded event, so each call appends the unit text to the height label again;
        /// the ObjectCreated handler it adds is removed on Unloaded. Any exception stops the
        /// remaining steps without a message.
        /// </summary>
        public void Load()
        {
            try
            {
                lblHeight.Content = lblHeight.Content + " (" + Wizard.GetPresentUnitForLength() + ")";
                ComponentTypes type = ComponentTypes.CRAC;
                Stage cracStage = Stage.CRAC;
                commonEditor.navigationControl1.Higlight(cracStage);
                // The grid gets a freshly built table rather than being updated in place, and
                // createGeometry is given the same component type as that table.
                gridViewer.ItemsSource = Wizard.CreateTable(type).DefaultView;
                gridViewer.InvalidateVisual();
                createGeometry.compType = type;

                // Unlike setDefaultValues, which needs both inputs positive, this always publishes
                // a template and clamps non-positive inputs to 0; for example, height -2 with
                // capacity 5 gives BoundsMax.Y 0 and CracCoolingCapacity 5.
                PelneRenForAutoCADCRAC aCRAC = new PelneRenForAutoCADCRAC();

                if (heightNumeric.Value > 0)
                {
                    aCRAC.BoundsMax.Y = heightNumeric.Value;
                }
                else
                {
                    aCRAC.BoundsMax.Y = 0;
                }
                if (coolingCapacityNumeric.Value > 0)
                {
                    aCRAC.CracCoolingCapacity = coolingCapacityNumeric.Value;
                }
                else
                {
                    aCRAC.CracCoolingCapacity = 0;
                }
                // With no flow type selected, this cast throws, so the subscription and the
                // visibility sync below are skipped.
                aCRAC.CracFlow = (FlowType)cmbFlowType.SelectedItem;
                CreateModeCommand.DuplicateTheComponentValues = aCRAC;
                // Each Load adds one subscription, and UserControl_Unloaded removes one.
                CreateModeCommand.ObjectCreated += CreateModeCommand_ObjectCreated;
                // Reading the actual visibility here keeps the toggle in step with the overlay
                // when the panel is reopened after the CRACs were hidden.
                if(HideComponent.ComponetVisible(ComponentTypes.CRAC))
                {
                    m_Visible = true;
                }
                else
                {
                    m_Visible = false;
                }
            }
            catch (System.Exception)
            {

            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Load();
        }

        public void CreateModeCommand_ObjectCreated(PelneRenForAutoCADComponent comp)
        {
            try
            {
                // Only newly created CRACs rebuild this grid; components of other types leave it
                // unchanged.
                if (comp is PelneRenForAutoCADCRAC)
                {
                    this.gridViewer.ItemsSource = Wizard.CreateTable(ComponentTypes.CRAC).DefaultView;
                    this.gridViewer.InvalidateVisual();
                }
            }
            catch (System.Exception)
            {

            }
        }

        /// <summary>
        /// Unlike RefreshPanel, this rebuilds the grid for whichever component type is passed in
        /// and does not invalidate the visual.
        /// </summary>
        public void ComponentEditor_refreshGrid(ComponentTypes types)
        {
            try
            {
                this.gridViewer.ItemsSource = Wizard.CreateTable(types).DefaultView;
            }
            catch (System.Exception)
            {

            }
        }

        private void editGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Double-clicking a row switches the wizard to the CRAC edit stage, the same as
                // the edit button.
                Wizard.GoToEdit(Stage.CRAC);
            }
            catch (System.Exception)
            {

            }
        }

        private void gridViewer_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (gridViewer.SelectedItems.Count > 0)
                {
                    try
                    {
                        List<string> ss = new List<string>();

                        foreach (DataRowView item in gridViewer.SelectedItems)
                        {
                            if (item != null)
                            {
                                // Column 0 of each row is taken as the entity hash; if that value
                                // is not a string, null is added to the list.
                                string entityHash = item.Row.ItemArray[0] as string;
                                ss.Add(entityHash);
                            }
                        }
                        // All selected rows go to SelectionModel in one call, so the drawing
                        // selection matches the grid's multi-selection.
                        SelectionModel.SelectObject(ss);
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
            catch (System.Exception)
            {

            }
        }

        /// <summary>
        /// This handler loads up the grids on the panel for its first time load.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gridViewer_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Hide EntityID, component and SS# columns
                DataGrid dg = sender as DataGrid;
                if (dg != null)
                {
                    foreach (var col in dg.Columns)
                    {
                        // Columns are matched by header text, so these checks depend on the column
                        // names that Wizard.CreateTable produces.
                        if (col.Header.ToString() == "EntityID" || col.Header.ToString() == "SS#")
                        {
                            col.Visibility = Visibility.Hidden;
                        }
                        if (col.Header.ToString() == "PelneRenForAutoCADComponent" || col.Header.ToString() == "SS#")
                        {
                            col.Visibility = Visibility.Hidden;
                        }
                    }
                }
            }
            catch (System.Exception)
            {

            }
        }

        /// <summary>
        /// This handler loads up the grids on the panel for  refreshes.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gridViewer_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                // Hide EntityID, component and SS# columns
                DataGrid dg = sender as DataGrid;
                if (dg != null)
                {
                    // The same hiding runs for every loaded row, so columns regenerated after
                    // ItemsSource is replaced are hidden again.
                    foreach (var col in dg.Columns)
                    {
                        if (col.Header.ToString() == "EntityID" || col.Header.ToString() == "SS#")
                        {
                            col.Visibility = Visibility.Hidden;
                        }
                        if (col.Header.ToString() == "PelneRenForAutoCADComponent" || col.Header.ToString() == "SS#")
                        {
                            col.Visibility = Visibility.Hidden;
                        }
                    }
                }
            }
            catch (System.Exception)
            {

            }
        }

        /// <summary>
        /// Refreshes the user control panel
        /// </summary>
        public void RefreshPanel()
        {
            try
            {
                gridViewer.ItemsSource = Wizard.CreateTable(ComponentTypes.CRAC).DefaultView;
                gridViewer.InvalidateVisual();
            }
            catch (System.Exception)
            {

            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Without this removal, a panel that is no longer shown would keep rebuilding its grid
            // on later creations.
            CreateModeCommand.ObjectCreated -= CreateModeCommand_ObjectCreated;
            SelectionModel.RemoveAllSelection();
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            ActivateModeCommand.Instance().Run();
        }

        /// <summary>
        /// Activates the Command to edit CRAC Obects
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void editCrac_Click(object sender, RoutedEventArgs e)
        {
            Wizard.GoToEdit(Stage.CRAC);
        }

        /// <summary>
        /// Shows/Hides the CRAC Overlay
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void hideCracOverlay_Click(object sender, RoutedEventArgs e)
        {
            // Each click flips m_Visible, so two clicks hide the CRAC overlay and then show it
            // again.
            if(m_Visible == true)
            {
                HideComponent.HideComponentOfType(ComponentTypes.CRAC);
                m_Visible = false;
                hideCracOverlay.InvalidateVisual();
            }
            else
            {
                HideComponent.ShowComponentOfType(ComponentTypes.CRAC);
                m_Visible = true;
                hideCracOverlay.InvalidateVisual();
            }
        }

        private void setDefaultValues()
        {
            try
            {
                // The template is replaced only when height and cooling capacity are both
                // positive; otherwise the previous DuplicateTheComponentValues stays in place. For
                // example, height 3 with capacity 0 changes nothing.
                if (heightNumeric.Value > 0 && coolingCapacityNumeric.Value > 0)
                {
                    PelneRenForAutoCADCRAC aCRAC = new PelneRenForAutoCADCRAC();
                    aCRAC.BoundsMax.Y = heightNumeric.Value;
                    aCRAC.CracCoolingCapacity = coolingCapacityNumeric.Value;
                    aCRAC.CracFlow = (FlowType)cmbFlowType.SelectedItem;
                    CreateModeCommand.DuplicateTheComponentValues = aCRAC;
                }
            }
            catch (System.Exception)
            {

            }
        }

        private void heightNumeric_MouseLeave(object sender, MouseEventArgs e)
        {
            // The height is published when the pointer leaves the box, not on each keystroke.
            setDefaultValues();
        }

        private void coolingCapacityNumeric_Loaded(object sender, RoutedEventArgs e)
        {
            setDefaultValues();
        }

        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving the panel returns keyboard focus to the drawing view.
            Autodesk.AutoCAD.Internal.Utils.SetFocusToDwgView();
        }

        private void cmbFlowType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            setDefaultValues();
        }

        #region Context Menu

        private void gridViewer_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The menu is cleared before Erase is added, so each right-click leaves a single Erase
            // entry.
            rightClickContextMenu.Items.Clear();
            eraseMenu();
        }

        private void eraseMenu()
        {
            MenuItem deleteMenu = new MenuItem();
            deleteMenu.Header = "Erase";
            deleteMenu.Click += Erase_Click;
            rightClickContextMenu.Items.Add(deleteMenu);
        }

        private void Erase_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Rows are collected first and deleted after the loop, because deleting a
                // DataRowView changes the view that SelectedItems is drawn from.
                List<DataRowView> notifyCollection = new List<DataRowView>();
                foreach (DataRowView item in gridViewer.SelectedItems)
                {
                    if (item != null)
                    {
                        if (item != null)
                        {
                            string entityHash = item["EntityId"] as string;
                            PelneRenForAutoCADComponent cracObject = item["PelneRenForAutoCADComponent"] as PelneRenForAutoCADComponent;
                            PelneRenForAutoCADComponent component = item["PelneRenForAutoCADComponent"] as PelneRenForAutoCADComponent;
                            // Each component is detached from its attachments and removed from the
                            // document. Its entity is dropped under two keys: the row's EntityId
                            // and the component's hash code as a string.
                            PelneRenForAutoCADDocument.Doucument.RemovedAttachedComponentWith(component);
                            EntityManager.RemoveEntity(entityHash);
                            // A row whose component cell is not a component throws here, which
                            // ends the loop and skips all row deletions.
                            EntityManager.RemoveEntity(cracObject.GetHashCode().ToString());
                            PelneRenForAutoCADDocument.Doucument.RemoveFromDocument(cracObject);
                            notifyCollection.Add(item);
                        }
                    }
                }
                for (int index = 0; index < notifyCollection.Count; index++)
                {
                    DataRowView aObject = notifyCollection[index];
                    // Deleting each view row removes it from the grid's table, so the grid shows
                    // the erase without a rebuild.
                    aObject.Delete();
                }
            }
            catch (System.Exception)
            {
            }
        }
        #endregion
    }
}
