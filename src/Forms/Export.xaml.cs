/*
 * Shows every component in a grid for the export stage, keeps the drawing selection in step with
 * the grid, and lets the user delete a component or run the export command. The constructor binds
 * the grid to Wizard.CreateTable(ComponentTypes.Component) and subscribes Refresh to
 * Wizard.PelneRenForAutoCADRefresh. Each time that event is raised, the grid is rebound to a fresh
 * table.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Data;
using Model = AutoCADPelneren.Model;
namespace AutoCADPelneren.Forms
{
    /// <summary>
    /// Interaction logic for Export.xaml
    /// </summary>
    public partial class Export : UserControl
    {
        Stage CurrentStage { get; set; }
        public Export()
        {
            
            try
            {
                InitializeComponent();


                this.navigationControl1.Higlight(Stage.Export);
               
                this.gridViewer.ItemsSource = Wizard.CreateTable(ComponentTypes.Component).DefaultView;
                this.CurrentStage = AutoCADPelneren.Stage.Export;
                // Each constructed Export adds its own Refresh to this event.
                Wizard.PelneRenForAutoCADRefresh += Refresh;

            }
            catch (Exception) { }
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Runs the export through the shared ExportModeCommand instance.
                AutoCADPelneren.ExportModeCommand.Instance().Run();
                
            }
            catch (Exception) { }
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // Goes back from the Export stage.
            Wizard.GoToBack(AutoCADPelneren.Stage.Export);
        }

 
        /// <summary>
        /// Sends the column 0 IDs of every selected row to the drawing selection. Unlike the edit
        /// grid, it adds no marked IDs and writes nothing back.
        /// </summary>
        private void gridViewer_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (this.gridViewer.SelectedItems.Count > 0)
                {
                    try
                    {
                        List<string> objList = new List<string>();
                        foreach (System.Data.DataRowView item in this.gridViewer.SelectedItems)
                        {


                            if (item != null)
                            {
                                string entityID = item.Row.ItemArray[0] as string;
                                objList.Add(entityID);

                            }
                        }
                        AutoCADPelneren.Model.SelectionModel.SelectObject(objList);
                    }
                    catch (Exception exception) { }
                }

                if (e.RemovedItems.Count > 0)
                {
                    DataRow rowEdit = ((e.RemovedItems[0]) as DataRowView).Row;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Deletes one component: its drawing entity by the EntityId value, then its document
        /// entry, then its row.
        /// </summary>
        private void MenuItem_Click_1(object sender, RoutedEventArgs e)
        {
            try
            {
                DataRowView rowview_Selected = (DataRowView)this.gridViewer.SelectedItem;

                if (rowview_Selected != null)
                {
                    string key = rowview_Selected.Row["EntityId"] as string;
                    Comms.PelneRenForAutoCADComponent component = rowview_Selected.Row["PelneRenForAutoCADComponent"] as Comms.PelneRenForAutoCADComponent;

                    EntityManager.RemoveEntity(key);
                    Comms.PelneRenForAutoCADDocument.Doucument.RemoveFromDocument(component);
                    // Deleting through the row view drops it from the grid at once.
                    rowview_Selected.Delete();
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Hides the first two columns by position; column 0 holds the entity ID used for
        /// selection.
        /// </summary>
        private void gridViewer_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (gridViewer.Columns.Count > 1)
                {
                    this.gridViewer.Columns[0].Visibility = Visibility.Collapsed;
                    this.gridViewer.Columns[1].Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Rebinds the grid to a fresh table whenever the refresh event is raised.
        /// </summary>
        public void Refresh()
        {
            try
            {
                this.gridViewer.ItemsSource = Wizard.CreateTable(ComponentTypes.Component).DefaultView;
            }
            catch (Exception) { }
        }
    }
}
