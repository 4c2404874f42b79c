/*
 * Lists the drawing's components of one type in a grid, mirrors the grid selection into the
 * drawing, and rebuilds the grid on request. Load must run first: it stores the stage and type,
 * highlights that stage in the navigation control and fills the grid from Wizard.CreateTable.
 * RefreshPanel runs whenever the wizard raises its refresh event and rebuilds the grid from the
 * type stored by Load. Selecting rows passes their first-column ids to SelectionModel, and
 * unloading the control clears that selection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Autodesk.AutoCAD.ApplicationServices;
using AutoCADPelneren.Model;


namespace AutoCADPelneren.Forms
{
    /// <summary>
    /// Interaction logic for ComponentEditor.xaml
    /// </summary>
    public partial class ComponentEditor : UserControl
    {
        /// <summary>
        /// Stage passed to Load; a double-click on the grid hands it to Wizard.GoToEdit.
        /// </summary>
        private Stage CurrentStage { get; set; }
        /// <summary>
        /// Type passed to Load. RefreshPanel rebuilds from it, so before Load it holds the enum's
        /// default value.
        /// </summary>
        private ComponentTypes CompType { get; set; }
        public ComponentEditor()
        {
            try
            {
                InitializeComponent();
                // Each raise of the wizard's refresh event calls RefreshPanel on this instance.
                Wizard.PelneRenForAutoCADRefresh += new Wizard.RefreshPanel(RefreshPanel);
            }
            catch (Exception ex)
            {

            }
        }

        public void Load(ComponentTypes types, Stage stage)
        {
            try
            {
                CurrentStage = stage;
                this.navigationControl1.Higlight(stage);
                // The grid is bound to the table's DefaultView, so every row item is a
                // DataRowView, which the selection handler relies on.
                gridViewer.ItemsSource = Wizard.CreateTable(types).DefaultView;
                gridViewer.InvalidateVisual();
                // The geometry control is given the same component type as the grid, so both work
                // on one type.
                createGeometry1.compType = types;
                CompType = types;
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Replaces the grid contents but leaves CompType unchanged, so a later RefreshPanel shows
        /// the type from Load again.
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

                Wizard.GoToEdit(CurrentStage);
            }
            catch (Exception ex)
            {

            }
        }

        private void gridViewer_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {


                // With no rows selected nothing is sent, so the drawing keeps whatever selection
                // it had.
                if (gridViewer.SelectedItems.Count > 0)
                {
                    try
                    {
                        List<String> ids = new List<string>();
                        // Column 0 is read as the id. A non-string value there becomes null
                        // through 'as' and is still added, so with two rows the list always has
                        // two entries.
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
                        // Hides the id, "SS#" and component-object columns by matching header
                        // text. Both Loaded and LoadingRow do this; LoadingRow repeats it for each
                        // row, so columns present after the ItemsSource is replaced are hidden as
                        // well.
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
        /// <summary>
        /// Called through the wizard's refresh event and rebuilds from CompType, not from a type
        /// passed in.
        /// </summary>
        public void RefreshPanel()
        {
            try
            {

                gridViewer.ItemsSource = Wizard.CreateTable(CompType).DefaultView;
                gridViewer.InvalidateVisual();
            }
            catch (Exception ex)
            {

            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Clears the drawing selection that the grid set, so it does not outlive the panel.
            SelectionModel.RemoveAllSelection();
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // Both this button and the block panel's button run the same shared
            // ActivateModeCommand instance.
            ActivateModeCommand.Instance().Run();
        }
    }
}
