/*
 * A WPF panel for the PDU stage fills a data grid from Wizard.CreateTable, highlights the stage in
 * the navigation control, and stores the height and heat-load inputs in
 * CreateModeCommand.DuplicateTheComponentValues as the values for new PDUs. While loaded it
 * listens to CreateModeCommand.ObjectCreated and rebuilds the grid when a PDU is created, then
 * unsubscribes on unload. Grid selection is passed to SelectionModel by each row's first column,
 * and the context menu's Erase removes each selected PDU's attachments, drawing entity and
 * document entry before deleting its row. A toggle hides or shows all PDUs, with m_Visible
 * tracking the current state.
 */
using Autodesk.AutoCAD.Internal;
using AutoCADPelneren.Comms;
using AutoCADPelneren.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AutoCADPelneren.Forms.Editors
{
    /// <summary>
    /// Interaction logic for PDUEditor.xaml
    /// </summary>
    public partial class PDUEditor : UserControl
    {
        /// <summary>
        /// Tracks whether PDUs are currently shown; Load resets it from HideComponent so the toggle
        /// flips in the right direction after the panel is reloaded.
        /// </summary>
        private bool m_Visible = true;

        public PDUEditor()
        {
            InitializeComponent();
        }

        /// <summary>
        /// To Bind the Grid with data
        /// </summary>
        public void Load()
        {
            try
            {
                var componentType = ComponentTypes.PDU;
                var stage = Stage.PDU;
                lblHeight.Content += " (" + Wizard.GetPresentUnitForLength() + ")";
                commonEditor.navigationControl1.Higlight(stage);
                gridViewer.ItemsSource = Wizard.CreateTable(componentType).DefaultView;
                gridViewer.InvalidateVisual();
                createGeometry.compType = componentType;
                var component = new PelneRenForAutoCADPDU();
                // Non-positive inputs become 0, so a height of -5 gives BoundsMax.Y = 0; unlike
                // setDefaultValues, Load stores the template even when a value is zero.
                if (heightNumeric.Value > 0)
                {
                    component.BoundsMax.Y = heightNumeric.Value;
                }
                else
                {
                    component.BoundsMax.Y = 0;
                }

                if (heatLoadNumeric.Value > 0)
                {
                    component.HeatLoad = heatLoadNumeric.Value;
                }
                else
                {
                    component.HeatLoad = 0;
                }

                // setDefaultValues later replaces this template whenever both inputs are positive.
                CreateModeCommand.DuplicateTheComponentValues = component;

                // Load runs on every Loaded event; Unloaded removes this handler again, so the grid
                // is rebuilt once for one new object.
                CreateModeCommand.ObjectCreated += this.CreateModeCommand_ObjectCreated;
                // Sync the toggle state with the current hidden state of PDUs, which may have been
                // changed while the panel was unloaded.
                if (HideComponent.ComponetVisible(ComponentTypes.PDU))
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

        /// <summary>
        /// refresh the grid when new  component created
        /// </summary>
        public void CreateModeCommand_ObjectCreated(PelneRenForAutoCADComponent comp)
        {
            try
            {
                // Only PDU creations rebuild the grid; other component types leave it unchanged.
                if (comp is PelneRenForAutoCADPDU)
                {
                    this.gridViewer.ItemsSource = Wizard.CreateTable(ComponentTypes.PDU).DefaultView;
                    this.gridViewer.InvalidateVisual();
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

        /// <summary>
        /// To refresh the grid after updating selected item in grid or component editor.
        /// </summary>
        /// <param name="types"></param>
        public void ComponentEditor_refreshGrid(ComponentTypes types)
        {
            try
            {
                // Unlike RefreshPanel, this builds the table for the given type and does not call
                // InvalidateVisual.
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
                // The clicked row is not passed along; double-clicking anywhere in the grid opens
                // the PDU edit stage.
                Wizard.GoToEdit(Stage.PDU);
            }
            catch (Exception)
            {
            }
        }

        private void gridViewer_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // An empty selection sends nothing, so clearing the grid selection leaves the
                // drawing selection as it was.
                if (this.gridViewer.SelectedItems.Count > 0)
                {
                    try
                    {
                        List<string> list = new List<string>();
                        foreach (DataRowView item in gridViewer.SelectedItems)
                        {
                            if (item != null)
                            {
                                // The first column holds the id; `as string` yields null if that
                                // cell is not a string, and the null is still added to the list.
                                string id = item.Row.ItemArray[0] as string;
                                list.Add(id);
                            }
                        }
                        SelectionModel.SelectObject(list);
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void gridViewer_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                var dataGrid = sender as DataGrid;
                if (dataGrid != null)
                {
                    foreach (DataGridColumn column in dataGrid.Columns)
                    {
                        // Hides the id and component-object columns, which Erase_Click reads from
                        // each row but which are not meant for display.
                        if ((column.Header.ToString() == "EntityID") || (column.Header.ToString() == "SS#"))
                        {
                            column.Visibility = Visibility.Hidden;
                        }
                        if ((column.Header.ToString() == "PelneRenForAutoCADComponent") || (column.Header.ToString() == "SS#"))
                        {
                            column.Visibility = Visibility.Hidden;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void gridViewer_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                var dataGrid = sender as DataGrid;
                if (dataGrid != null)
                {
                    // Repeats the hiding from gridViewer_Loaded for every row loaded, which also
                    // covers columns generated after a later ItemsSource change.
                    foreach (DataGridColumn column in dataGrid.Columns)
                    {
                        if ((column.Header.ToString() == "EntityID") || (column.Header.ToString() == "SS#"))
                        {
                            column.Visibility = Visibility.Hidden;
                        }
                        if ((column.Header.ToString() == "PelneRenForAutoCADComponent") || (column.Header.ToString() == "SS#"))
                        {
                            column.Visibility = Visibility.Hidden;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public void RefreshPanel()
        {
            try
            {
                // Rebuilds the whole table from Wizard rather than updating rows in place, so the
                // current grid selection is lost.
                this.gridViewer.ItemsSource = Wizard.CreateTable(ComponentTypes.PDU).DefaultView;
                gridViewer.InvalidateVisual();
            }
            catch (Exception)
            {
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Pairs with the += in Load so that each reload leaves only one handler attached;
            // drawing selections made through the grid are also cleared.
            CreateModeCommand.ObjectCreated -= this.CreateModeCommand_ObjectCreated;
            SelectionModel.RemoveAllSelection();
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // Starts the activate mode command through its singleton instance.
            ActivateModeCommand.Instance().Run();
        }

        private void editPdu_Click(object sender, RoutedEventArgs e)
        {
            Wizard.GoToEdit(Stage.PDU);
        }

        private void hidePduOverlay_Click(object sender, RoutedEventArgs e)
        {
            // Flips on the cached m_Visible flag rather than asking HideComponent, so the flag
            // must stay in step with Load's check.
            if (m_Visible)
            {
                HideComponent.HideComponentOfType(ComponentTypes.PDU);
                m_Visible = false;
            }
            else
            {
                HideComponent.ShowComponentOfType(ComponentTypes.PDU);
                m_Visible = true;
            }
        }

        private void heightNumeric_MouseLeave(object sender, MouseEventArgs e)
        {
            setDefaultValues();
        }

        private void setDefaultValues()
        {
            try
            {
                // Only when both values are positive is the template replaced; for example, height
                // 2 with heat load 0 keeps whatever Load or an earlier mouse-leave stored.
                if (heightNumeric.Value > 0 && heatLoadNumeric.Value > 0)
                {
                    var component = new PelneRenForAutoCADPDU();
                    component.BoundsMax.Y = heightNumeric.Value;
                    component.HeatLoad = heatLoadNumeric.Value;
                    CreateModeCommand.DuplicateTheComponentValues = component;
                }
                else
                { }
            }
            catch (Exception)
            {
            }
        }

        private void heatLoadNumeric_MouseLeave(object sender, MouseEventArgs e)
        {
            setDefaultValues();
        }

        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            // Returns focus to the drawing view when the pointer leaves the panel, so keystrokes
            // go back to AutoCAD.
            Autodesk.AutoCAD.Internal.Utils.SetFocusToDwgView();
        }

        private void gridViewer_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The menu is rebuilt on each right-click; clearing first keeps it to a single Erase
            // item.
            rightClickContextMenu.Items.Clear();
            EraseMenu();
        }

        private void EraseMenu()
        {
            var item = new MenuItem();
            item.Header = "Erase";
            item.Click += Erase_Click;
            rightClickContextMenu.Items.Add(item);
        }

        private void Erase_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Rows are collected and deleted after the loop, because deleting while
                // enumerating SelectedItems would change the collection being iterated.
                List<DataRowView> removedList = new List<DataRowView>();
                foreach (DataRowView item in gridViewer.SelectedItems)
                {
                    if (item != null)
                    {
                        if (item != null)
                        {
                            // The id identifies the drawing entity, while the component cell holds
                            // the model object used for the document removals.
                            string id = item["EntityId"] as string;
                            PelneRenForAutoCADComponent component = item["PelneRenForAutoCADComponent"] as PelneRenForAutoCADComponent;
                            PelneRenForAutoCADComponent component1 = item["PelneRenForAutoCADComponent"] as PelneRenForAutoCADComponent;

                            //remove the attached component with PDU(tables)
                            PelneRenForAutoCADDocument.Doucument.RemovedAttachedComponentWith(component1);

                            //erase from drawing
                            EntityManager.RemoveEntity(id);

                            //remove from component
                            PelneRenForAutoCADDocument.Doucument.RemoveFromDocument(component);

                            removedList.Add(item);
                        }
                    }
                }

                for (int i = 0; i < removedList.Count; i++)
                {
                    var item = removedList[i];
                    // Deleting the DataRowView marks the row deleted in its table, so the grid's
                    // DefaultView drops it without a rebuild.
                    item.Delete();
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
