/*
 * Panel for rectangular blocks: lists the drawing's Block components, turns the height box into
 * the block values that CreateModeCommand holds in DuplicateTheComponentValues, toggles the
 * visibility of Block components and erases selected rows. Load runs from the Loaded event; it
 * fills the grid, sets the initial height values and subscribes to ObjectCreated so that each new
 * rectangular block refreshes the grid. Unloaded removes that handler and clears the drawing
 * selection. The height values are set again when the height box loses focus or the mouse leaves
 * it. m_Visible tracks the visibility state for the hide button.
 */
using AutoCADPelneren.Comms;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Autodesk.AutoCAD.Internal;
using AutoCADPelneren.Model;

namespace AutoCADPelneren.Forms.Editors
{
    /// <summary>
    /// Interaction logic for BlockEditor.xaml
    /// </summary>
    public partial class BlockEditor : UserControl
    {
        /// <summary>
        /// Used only by the lost-focus handler; Load and setDefaultValues each build a new block
        /// instead.
        /// </summary>
        PelneRenForAutoCADRectangularBlock m_block;
        /// <summary>
        /// Starts true and is overwritten in Load from HideComponent, then flipped by each
        /// hide-button click.
        /// </summary>
        bool m_Visible = true;
        public BlockEditor()
        {
            
                InitializeComponent();
                m_block = new PelneRenForAutoCADRectangularBlock();
           
        }
        public void Load()
        {
            try
            {

                // Appends the current length unit in parentheses to whatever text the label
                // already shows.
                lblHeight.Content = lblHeight.Content + " (" + Wizard.GetPresentUnitForLength() + ")";
                ComponentTypes types = ComponentTypes.Block;
                Stage stage = Stage.Block;
                commonEditor.navigationControl1.Higlight(stage);
                gridViewer.ItemsSource = Wizard.CreateTable(types).DefaultView;
                gridViewer.InvalidateVisual();
                createGeometry.compType = types;
                PelneRenForAutoCADRectangularBlock block = new PelneRenForAutoCADRectangularBlock();
                // Only BoundsMax.Y is set; the other bounds keep the constructor's values. A
                // height of 2.5 gives Y = 2.5, while 0 or a negative value gives 0.0.
                if (heightNumeric.Value > 0)
                {
                    block.BoundsMax.Y = heightNumeric.Value;
                }
                else
                {
                    block.BoundsMax.Y = 0.0;
                }
                CreateModeCommand.DuplicateTheComponentValues = block;
                // Subscribed on every Load and removed again on Unloaded, so the panel holds one
                // handler while it is shown.
                CreateModeCommand.ObjectCreated += new CreateModeCommand.ObjectCreate(CreateModeCommand_ObjectCreated);
                // Seeding m_Visible from the real state means the first hide click does the
                // opposite of what is currently shown.
                if (HideComponent.ComponetVisible(ComponentTypes.Block))
                {
                    m_Visible = true;
                }
                else
                {
                    m_Visible = false;
                }
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Raised for every created component; only rectangular blocks rebuild the grid, because
        /// the grid lists only the Block type.
        /// </summary>
        public void CreateModeCommand_ObjectCreated(PelneRenForAutoCADComponent comp)
        {
            try
            {
                if (comp is PelneRenForAutoCADRectangularBlock)
                {
                    gridViewer.ItemsSource = Wizard.CreateTable(ComponentTypes.Block).DefaultView;

                    gridViewer.InvalidateVisual();
                }
            }
            catch (Exception ex)
            {

            }
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs each time the control is loaded, so the label suffix and the ObjectCreated
            // subscription are applied again each time.
            Load();
        }
        /// <summary>
        /// Rebuilds the grid for any type it is given; the next RefreshPanel or block creation
        /// switches it back to Block.
        /// </summary>
        public void ComponentEditor_refreshGrid(ComponentTypes types)
        {
            try
            {

                gridViewer.ItemsSource = Wizard.CreateTable(types).DefaultView;

            }
            catch (Exception ex)
            {

            }
        }
        private void editGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Always opens the Block stage, whatever row was double-clicked.
                Wizard.GoToEdit(Stage.Block);
            }
            catch (Exception ex)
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
                        List<String> ids = new List<string>();
                        // Rows are DataRowView because the grid is bound to a DataView. Column 0
                        // is taken as the id, and a non-string value is added as null.
                        foreach (DataRowView item in gridViewer.SelectedItems)
                        {
                            if (item != null)
                            {
                                string id = item.Row.ItemArray[0] as String;
                                ids.Add(id);
                            }
                        }
                        SelectionModel.SelectObject(ids);
                    }
                    catch (Exception ex)
                    {

                    }
                }
            }
            catch (Exception ex)
            {

            }
        }
        private void gridViewer_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {

                DataGrid grid = sender as DataGrid;
                if (grid != null)
                {
                    foreach (DataGridColumn column in grid.Columns)
                    {
                        // Hides the id, "SS#" and component-object columns by header text, both
                        // when the grid loads and as each row loads.
                        if (column.Header.ToString() == "EntityID" || column.Header.ToString() == "SS#")
                        {
                            column.Visibility = System.Windows.Visibility.Hidden;
                        }
                        if (column.Header.ToString() == "PelneRenForAutoCADComponent" || column.Header.ToString() == "SS#")
                        {
                            column.Visibility = System.Windows.Visibility.Hidden;
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }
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
                            column.Visibility = System.Windows.Visibility.Hidden;
                        }
                        if (column.Header.ToString() == "PelneRenForAutoCADComponent" || column.Header.ToString() == "SS#")
                        {
                            column.Visibility = System.Windows.Visibility.Hidden;
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }
        public void RefreshPanel()
        {
            try
            {

                gridViewer.ItemsSource = Wizard.CreateTable(ComponentTypes.Block).DefaultView;
                gridViewer.InvalidateVisual();
            }
            catch (Exception ex)
            {

            }
        }
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Removing the handler stops a control that is no longer shown from rebuilding its
            // grid each time a block is created.
            CreateModeCommand.ObjectCreated -= CreateModeCommand_ObjectCreated;
            SelectionModel.RemoveAllSelection();
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            ActivateModeCommand.Instance().Run();
        }

        private void editBlock_Click(object sender, RoutedEventArgs e)
        {
            Wizard.GoToEdit(Stage.Block);
        }

        private void heightNumeric_Loaded(object sender, RoutedEventArgs e)
        {
         
        }

        private void heightNumeric_LostFocus(object sender, RoutedEventArgs e)
        {
            // Acts only for a NumericUpDown sender. A height of 3 sets m_block.BoundsMax.Y to 3
            // and stores m_block, while 0 or less leaves the stored values untouched, unlike Load,
            // which stores 0.0.
            if (sender is ControlLib.NumericUpDown)
            {

                ControlLib.NumericUpDown numeric = sender as ControlLib.NumericUpDown;
                double newHeight = Convert.ToDouble(numeric.Value);
                if (newHeight > 0)
                {
                    m_block.BoundsMax.Y = newHeight;
                    // The same m_block instance is stored each time, so the next positive edit
                    // changes the object already held by CreateModeCommand.
                    CreateModeCommand.DuplicateTheComponentValues = m_block;

                }

            }
        }

        private void heightNumeric_MouseLeave(object sender, MouseEventArgs e)
        {
            // Sets the values again even if the box never lost focus, so the stored height follows
            // the box.
            setDefaultValues();
        }
        void setDefaultValues()
        {
            try
            {
                // Builds a new block on each call; a non-positive height leaves the stored values
                // as they were.
                if (heightNumeric.Value > 0)
                {
                    PelneRenForAutoCADRectangularBlock block = new PelneRenForAutoCADRectangularBlock();
                    block.BoundsMax.Y = heightNumeric.Value;
                    CreateModeCommand.DuplicateTheComponentValues = block;
                }
            }

            catch (Exception ex)
            {
            }
        }
        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            // Fires when the pointer leaves any part of the panel, not only the height box.
            Utils.SetFocusToDwgView();
        }

        private void hideBlockOverlay_Click(object sender, RoutedEventArgs e)
        {
            // Toggles from the tracked state rather than querying HideComponent again, so the two
            // can drift if visibility is changed elsewhere.
            if (m_Visible)
            {
                HideComponent.HideComponentOfType(ComponentTypes.Block);
                m_Visible = false;
            }
            else
            {
                HideComponent.ShowComponentOfType(ComponentTypes.Block);
                m_Visible = true;
            }
        }

        private void gridViewer_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The menu is rebuilt on every right-button release; clearing it first keeps a single
            // Erase item.
            rightClickContextMenu.Items.Clear();
            eraseMenu();
        }
        private void eraseMenu()
        {
            MenuItem Erase = new MenuItem();
            Erase.Header = "Erase";
            Erase.Click += new RoutedEventHandler(Erase_Click);
            rightClickContextMenu.Items.Add(Erase);
        }

        private void Erase_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Rows are collected first and deleted after the loop, because deleting while
                // enumerating SelectedItems would change the collection being iterated.
                List<DataRowView> temp = new List<DataRowView>();
                foreach (DataRowView item in gridViewer.SelectedItems)
                {
                    if (item != null)
                    {
                        if (item != null)
                        {
                            // DataRowView looks columns up by name, and DataColumnCollection falls
                            // back to a case-insensitive match, so "EntityId" can resolve a column
                            // named "EntityID".
                            string id = item["EntityId"] as String;
                            PelneRenForAutoCADComponent comp = item["PelneRenForAutoCADComponent"] as PelneRenForAutoCADComponent;
                            var attach = item["PelneRenForAutoCADComponent"] as PelneRenForAutoCADComponent;
                            // In order: components attached to this one are removed, then the
                            // entity with this id is removed, then the component itself is removed
                            // from the document. comp and attach hold the same value.
                            PelneRenForAutoCADDocument.Doucument.RemovedAttachedComponentWith(attach);
                            EntityManager.RemoveEntity(id);
                            PelneRenForAutoCADDocument.Doucument.RemoveFromDocument(comp);
                            temp.Add(item);
                        }
                    }
                }
                for (int i = 0; i < temp.Count; i++)
                {
                    DataRowView row = temp[i];
                    // Delete marks the row deleted; the default DataView excludes deleted rows, so
                    // the row leaves the grid without rebuilding the table.
                    row.Delete();
                }

            }
            catch (Exception ex)
            {

            }

        }
    }
}
