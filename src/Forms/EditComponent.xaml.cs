/*
 * Shows the components of one type in an editable grid and writes edits back to the drawing model,
 * with a one-row grid above it for changing many components at once. Load binds the main grid to a
 * table from Wizard.CreateTable and the top grid to a placeholder row with the same columns; most
 * later actions rebuild the main table the same way. Rows are marked through a right-click menu
 * into two shared collections, one keyed by entity ID and one of grid positions. The IDs feed the
 * AutoCAD selection, the bulk update and Erase, while the positions drive the light-blue
 * highlight. A main-grid row is written back when it is left or when the grid loses focus, and the
 * bulk row when the top grid loses focus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using AutoCADPelneren.Comms;
using System.Data;

namespace AutoCADPelneren.Forms
{
    public partial class EditComponent : UserControl
    {
        /// <summary>
        /// Set by Load. Every rebuild of the main table asks Wizard.CreateTable for this type, and
        /// the right-click menu adds the child-count entry only for TileRow and RackRow.
        /// </summary>
        public ComponentTypes ComponentType { get; set; }
        /// <summary>
        /// Also set by Load. It is passed to each write-back, and the back button uses it as the
        /// stage to return to.
        /// </summary>
        public Stage CurrentStage { get; set; }

        /// <summary>
        /// Grid row positions of marked rows, taken from their generated containers and used only
        /// to paint rows light blue. The highlight therefore follows position in the rebuilt table,
        /// not entity ID. A row whose container was not generated when it was marked gets no entry
        /// here.
        /// </summary>
        List<int> m_markedIndex;
        /// <summary>
        /// Marked rows keyed by the entity ID in column 0; a row counts as marked once it is here.
        /// The keys are added to the AutoCAD selection, and the whole dictionary is the target of
        /// the bulk update and of Erase.
        /// </summary>
        Dictionary<string, System.Data.DataRowView> m_marked;
        public EditComponent()
        {
            InitializeComponent();
            this.m_marked = new Dictionary<string, System.Data.DataRowView>();
            this.m_markedIndex = new List<int>();
        }
        /// <summary>
        /// Builds the main grid from a fresh table and the top grid from a one-row template of the
        /// same columns. AcceptChanges resets every row to Unchanged, so only rows the user edits
        /// afterwards count as Modified and get written back; every rebuild below does the same.
        /// </summary>
        public void Load(ComponentTypes types,Stage stage)
        {
            try
            {
                this.CurrentStage = stage;
                this.ComponentType = types;
                DataTable dtTable = Wizard.CreateTable(types);
                dtTable.AcceptChanges();
                this.gridViewer.ItemsSource = dtTable.DefaultView;
                // If convertToColumnTable returns null, reading DefaultView throws here and the
                // catch skips hiding the headers.
                this.selectionGridViewer.ItemsSource = this.convertToColumnTable(dtTable).DefaultView;
                this.gridViewer.HeadersVisibility = DataGridHeadersVisibility.None;
                this.gridViewer.InvalidateVisual();
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Mirrors the grid selection into the drawing, then saves the row the user just left.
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

                                // Column 0 holds the entity ID; a value that is not a string gives
                                // null here.
                                string entityID = item.Row.ItemArray[0] as string;
                                objList.Add(entityID);
                            }
                        }
                        // Marked IDs are appended so marked objects stay selected in the drawing
                        // alongside the current rows, and Contains skips an ID already present.
                        // Example: with rows A and B selected and B and C marked, the list is A,
                        // B, C.
                        foreach (string key in this.m_marked.Keys)
                        {

                            if (!objList.Contains(key))
                            {
                                objList.Add(key);
                            }
                        }
                        AutoCADPelneren.Model.SelectionModel.SelectObject(objList);
                    }
                    catch (Exception excetpion) { }
                }
                // Only the first removed row is checked. It is written back only if an edit since
                // the last AcceptChanges made it Modified, so unchanged rows cause no update.
                if (e.RemovedItems.Count > 0)
                {
                    DataRow rowEdit = ((e.RemovedItems[0]) as DataRowView).Row;
                    if (rowEdit.RowState == DataRowState.Modified)
                    {
                        AutoCADPelneren.Model.EditComponentModel.updateComponent(e.RemovedItems[0] as DataRowView, this.CurrentStage);

                    }
                }
            }
            catch (Exception) { }
        }


        /// <summary>
        /// Hides the ID, SS#, component-object, flow type and flow direction columns and makes Qty
        /// read-only. Headers are matched by exact, case-sensitive text.
        /// </summary>
        private void gridViewer_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                DataGrid gd = sender as DataGrid;

                if (gd != null)
                {
                    // Skipped when the grid has one column or none.
                    if (gd.Columns.Count > 1)
                    {
                        foreach (DataGridColumn colu in gd.Columns)
                        {
                            if (colu.Header.ToString() == "EntityID" || colu.Header.ToString() == "SS#")
                            {
                                colu.Visibility = Visibility.Collapsed;

                            }
                            else if (colu.Header.ToString() == "PelneRenForAutoCADComponent")
                            {
                                colu.Visibility = Visibility.Collapsed;

                            }
                            else if (colu.Header.ToString() == "Flow Type")
                            {
                                colu.Visibility = Visibility.Collapsed;

                            }
                            else if (colu.Header.ToString() == "Flow Direction")
                            {
                                colu.Visibility = Visibility.Collapsed;

                            }
                            else if (colu.Header.ToString() == "Qty")
                            {
                                colu.IsReadOnly = true;
                             
                            }

                        }

                    }



                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Returns to the stage stored by Load.
        /// </summary>
        private void back_Click(object sender, RoutedEventArgs e)
        {
           
            Wizard.GoToStage(this.CurrentStage);
           
        }


        /// <summary>
        /// Erases every row in the given dictionary, then clears both mark collections.
        /// </summary>
        void EraseMultiple(Dictionary<string, DataRowView> eraseDictnory)
        {
            try
            {
                // Rows are copied out first because EraseRow clears m_marked, which is the
                // dictionary Erase_Click passes in. Enumerating its keys after a Clear would throw
                // on the next step.
                List<DataRow> rows = new List<DataRow>();
                foreach (string key in eraseDictnory.Keys)
                {
                    rows.Add(eraseDictnory[key].Row);
                }
                foreach (DataRow row in rows)
                {
                    EraseRow(row);
                }
                this.m_marked.Clear();
                this.m_markedIndex.Clear();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Removes one component from the drawing, from the document and from the table.
        /// </summary>
        void EraseRow(DataRow row)
        {
            try
            {
                if (row != null)
                {
                    // Both values are read by column name; the row stores the component object
                    // itself.
                    string key = row["EntityId"] as string;
                    PelneRenForAutoCADComponent component = row["PelneRenForAutoCADComponent"] as PelneRenForAutoCADComponent;

                    // A rack row's own ID is not passed to RemoveEntity. Instead, each of its
                    // racks found in the grid is erased through this same method, and the rack row
                    // itself is then removed from the document below.
                    if (component is PelneRenForAutoCADRackRow)
                    {
                        removeRackrow(component as PelneRenForAutoCADRackRow);
                    }
                    else
                    {
                        EntityManager.RemoveEntity(key);
                        // A rack also has its attached leader entity removed.
                        if (component is PelneRenForAutoCADRack)
                        {
                            EntityManager.RemoveEntity((component as PelneRenForAutoCADRack).AttachedLeader);

                        }

                    }
                    // Runs for every kind of component, rack rows included, after the drawing
                    // entities have been handled.
                    PelneRenForAutoCADDocument.Doucument.RemovedAttachedComponentWith(component);
                    PelneRenForAutoCADDocument.Doucument.RemoveFromDocument(component);

                    // Delete marks an accepted row Deleted, which drops it from the grid's default
                    // view.
                    row.Delete();
                }
                // Because of this Clear, any erase, including the nested ones for racks, empties
                // m_marked, while m_markedIndex is cleared only by EraseMultiple.
                this.m_marked.Clear();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// For each rack in the rack row, finds its grid row by comparing column 0 text with the
        /// rack's EntityID, then erases those rows. A rack with no matching row is skipped, and
        /// only the first match is taken.
        /// </summary>
        void removeRackrow(PelneRenForAutoCADRackRow rackrow)
        {
            List<System.Data.DataRow> deletingRow = new List<DataRow>();
            foreach (PelneRenForAutoCADRack rack in rackrow.Racks)
            {
                foreach (DataRowView rowview in this.gridViewer.Items)
                {
                    if (rowview.Row.ItemArray[0].ToString() == rack.EntityID.ToString())
                    {
                        deletingRow.Add(rowview.Row);
                        break;

                    }

                }
            }

            // Erasing happens after the scan because deleted rows leave the default view; this way
            // the grid's items are not changed while they are being enumerated.
            foreach (DataRow row in deletingRow)
            {
                EraseRow(row);
            }
        }
        /// <summary>
        /// Erase acts on the selected rows together with any rows already marked. The indexer
        /// overwrites, rather than throws, when a selected row is already marked.
        /// </summary>
        private void Erase_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                foreach (System.Data.DataRowView rowData in this.gridViewer.SelectedItems)
                {


                    if (rowData != null)
                    {

                        string key = rowData.Row.ItemArray[0] as string;
                        this.m_marked[key] = rowData;
                    }
                }
                EraseMultiple(this.m_marked);
                // Marked rows may belong to a table built before the last rebuild, so the grid is
                // rebuilt from the document.
                RefreshPanel();

            }
            catch (Exception) { }
        }

        /// <summary>
        /// This handler is offered only when none of the selected rows is marked, so through the
        /// menu the Add below never meets a duplicate ID.
        /// </summary>
        private void Mark_Click(object sender, RoutedEventArgs e)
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
                                this.m_marked.Add(entityID, item);
                                // The row's position is recorded only if its container has been
                                // generated; otherwise ContainerFromItem returns null.
                                DataGridRow dr = this.gridViewer.ItemContainerGenerator.ContainerFromItem(item) as DataGridRow;
                                if (dr != null)
                                {
                                    this.m_markedIndex.Add(dr.GetIndex());
                                }
                            }
                            
                        }
                        // Rebuilding the table reloads every row, so gridViewer_LoadingRow paints
                        // the newly marked positions light blue.
                        DataTable dtTable = Wizard.CreateTable(this.ComponentType);
                        dtTable.AcceptChanges();
                        this.gridViewer.ItemsSource = dtTable.DefaultView;
                    }
                    catch (Exception excetpion) { }
                }

            }
            catch (Exception) { }
        }
        /// <summary>
        /// Removes the selected rows from both mark collections; removing an ID that is not marked
        /// does nothing.
        /// </summary>
        private void UnMark_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.gridViewer.SelectedItems.Count > 0)
                {
                    List<string> objList = new List<string>();
                    foreach (System.Data.DataRowView item in this.gridViewer.SelectedItems)
                    {


                        if (item != null)
                        {
                            string entityID = item.Row.ItemArray[0] as string;
                            if (this.m_marked.ContainsKey(entityID))
                            {
                                this.m_marked.Remove(entityID);
                            }
                            DataGridRow dr = this.gridViewer.ItemContainerGenerator.ContainerFromItem(item) as DataGridRow;
                            if (dr != null)
                            {
                                // List.Remove drops only the first equal position.
                                this.m_markedIndex.Remove(dr.GetIndex());
                            }

                            // The drawing selection is reset to the remaining marked IDs, once for
                            // each selected row.
                            List<string> tempobjList = new List<string>();
                            foreach (string key in this.m_marked.Keys)
                            {
                                tempobjList.Add(key);
                            }
                            AutoCADPelneren.Model.SelectionModel.SelectObject(tempobjList);
                        }
                    }
                    // Rebuilt so rows that lost their mark reload without the highlight.
                    DataTable dtTable1 = Wizard.CreateTable(this.ComponentType);
                    dtTable1.AcceptChanges();

                    this.gridViewer.ItemsSource = dtTable1.DefaultView;
                }

            }
            catch (Exception) { }
        }



        /// <summary>
        /// Clears all marks, but only when at least one row is selected; the rebuild then removes
        /// every highlight.
        /// </summary>
        private void UnMarkAll_Click(object sender, RoutedEventArgs e)
        {
            if (this.gridViewer.SelectedItems.Count > 0)
            {

                try
                {
                    this.m_markedIndex.Clear();
                    this.m_marked.Clear();

                    DataTable dtTable1 = Wizard.CreateTable(this.ComponentType);
                    dtTable1.AcceptChanges();

                    this.gridViewer.ItemsSource = dtTable1.DefaultView;
                }
                catch (Exception) { }

            }
        }

        /// <summary>
        /// Rebuilds the main table from the model and reapplies the highlight for marked positions.
        /// </summary>
        public void RefreshPanel()
        {
            try
            {
                DataTable dtTable1 = Wizard.CreateTable(this.ComponentType);
                dtTable1.AcceptChanges();

                this.gridViewer.ItemsSource = dtTable1.DefaultView;
                if (this.m_marked.Count != 0)
                {
                    foreach (int i in this.m_markedIndex)
                    {

                        // Right after ItemsSource is replaced, containers may not exist yet.
                        // ContainerFromIndex then returns null and the position is skipped here,
                        // but gridViewer_LoadingRow colours those positions as the rows load.
                        DataGridRow dr = this.gridViewer.ItemContainerGenerator.ContainerFromIndex(i) as DataGridRow;
                        if (dr != null)
                        {
                            dr.Background = System.Windows.Media.Brushes.LightBlue;
                        }

                    }

                }

                this.gridViewer.InvalidateVisual();
            }
            catch (Exception) { }
        }


        /// <summary>
        /// Builds the bulk-edit template: the same columns as the given table, with one row.
        /// </summary>
        System.Data.DataTable convertToColumnTable(DataTable table)
        {
            // Any failure, such as a missing Name column, or a missing Flow Type column for CRAC,
            // returns null.
            try
            {
                // Copy keeps the schema, so the template has exactly the main table's columns; its
                // data rows are then removed.
                DataTable tempTable = table.Copy();
                tempTable.Rows.Clear();
                DataRow row = tempTable.NewRow();
                // The "--" value in Name, and in Flow Type for CRAC, marks cells that
                // selectionGridViewer_BeginningEdit refuses to edit. All other cells start empty.
                row["Name"] = "--";
                if (this.ComponentType == ComponentTypes.CRAC)
                {
                    row["Flow Type"] = "--";
                }
                tempTable.Rows.Add(row);
                // The row starts Unchanged, so the user's first edit makes it Modified, which is
                // what selectionGridViewer_LostFocus waits for.
                tempTable.AcceptChanges();

                return tempTable;
            }
            catch (Exception) { return null; }
        }



        /// <summary>
        /// Rebuilds the context menu on each right press. Erase is always added. With a selection,
        /// UnMark and UnMarkAll are added if any selected row is marked, otherwise Mark. Enter
        /// Child Count is added for TileRow and RackRow types.
        /// </summary>
        private void gridViewer_MouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                this.rightClickContextMenu.Items.Clear();
                bool ContainMarked = false;

                eraseMenu();
                if (this.gridViewer.SelectedItems.Count > 0)
                {


                    List<string> objList = new List<string>();
                    foreach (System.Data.DataRowView item in this.gridViewer.SelectedItems)
                    {


                        if (item != null)
                        {
                            string entityID = item.Row.ItemArray[0] as string;
                            if (this.m_marked.ContainsKey(entityID))
                            {
                                ContainMarked = true;
                            }
                        }
                    }

                    if (ContainMarked)
                    {
                        createUnMarkedMenu();
                        createUnMarkedAllMenu();

                    }
                    else
                    {
                        createMarkedMenu();

                    }

                }

                // Added even when nothing is selected, in which case OpenChildCount passes a null
                // row.
                if (this.ComponentType == ComponentTypes.TileRow || this.ComponentType == ComponentTypes.RackRow)
                {
                    createChildCountMenu();
                }



            }
            catch (Exception) { }
        }
        /// <summary>
        /// Each create method adds a new MenuItem. Handlers do not pile up because the menu is
        /// cleared before each rebuild.
        /// </summary>
        private void createChildCountMenu()
        {
            MenuItem item = new MenuItem();
            item.Header = "Enter Child Count";
            item.Click += OpenChildCount;
            this.rightClickContextMenu.Items.Add(item);
        }
        /// <summary>
        /// Opens the child-count window for the focused row only.
        /// </summary>
        private void OpenChildCount(object sender, RoutedEventArgs e)
        {

            // With several rows selected, SelectedItem is the first of them.
            DataRowView focusedRowView = this.gridViewer.SelectedItem as DataRowView;
            ChildCountInput input = new ChildCountInput(focusedRowView);
            input.Show();
       }
        private void createMarkedMenu()
        {
            MenuItem item = new MenuItem();
            item.Header = "Mark";
            item.Click += new RoutedEventHandler(this.Mark_Click);
            this.rightClickContextMenu.Items.Add(item);

        }
        private void createUnMarkedMenu()
        {
            MenuItem itemUnMark = new MenuItem();
            itemUnMark.Header = "UnMark";
            itemUnMark.Click += new RoutedEventHandler(this.UnMark_Click);
            this.rightClickContextMenu.Items.Add(itemUnMark);

        }
        private void createUnMarkedAllMenu()
        {
            MenuItem itemUnMarkAll = new MenuItem();
            itemUnMarkAll.Header = "UnMarkAll";
            itemUnMarkAll.Click += new RoutedEventHandler(this.UnMarkAll_Click);
            this.rightClickContextMenu.Items.Add(itemUnMarkAll);
        }

        private void eraseMenu()
        {
            MenuItem eraseItem = new MenuItem();
            eraseItem.Header = "Erase";
            eraseItem.Click += new RoutedEventHandler(this.Erase_Click);
            this.rightClickContextMenu.Items.Add(eraseItem);
        }

        /// <summary>
        /// LostFocus bubbles up from the cells, so this handler can run often. The Modified check
        /// limits the bulk update to a template row edited since the last AcceptChanges.
        /// </summary>
        private void selectionGridViewer_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.selectionGridViewer.SelectedItem != null)
                {
                    DataRowView rowview = (this.selectionGridViewer.SelectedItem as DataRowView);
                    DataRow rowEdit = rowview.Row;
                    if (rowEdit.RowState == DataRowState.Modified)
                    {
                        // The edited template row and the marked rows go to the model together.
                        AutoCADPelneren.Model.EditComponentModel.UpdateMultiComponent(rowview, this.m_marked, this.CurrentStage);
                        // Applied once: the bulk row counts as unchanged until it is edited again.
                        rowEdit.AcceptChanges();
                        // Rebuilt so the main grid shows the values written by the bulk update.
                        RefreshPanel();
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Blocks editing of "--" placeholder cells by checking the text of the clicked TextBlock;
        /// only edits whose source is a TextBlock are checked.
        /// </summary>
        private void selectionGridViewer_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {

            try
            {
                if ((e.EditingEventArgs.Source as TextBlock) != null)
                {
                    if ((e.EditingEventArgs.Source as TextBlock).Text == "--") e.Cancel = true;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// When the main grid loses focus, the selected row is written back if it was edited. The
        /// drawing selection is cleared whenever a row is selected.
        /// </summary>
        private void gridViewer_LostFocus(object sender, RoutedEventArgs e)
        {
             try
             {
                 if (sender is DataGrid)
                 {


                     // Only the current SelectedItem is checked here; other edited selected rows
                     // are not written back by this handler.
                     if (this.gridViewer.SelectedItem != null)
                     {

                         DataRow rowEdit = (((System.Data.DataRowView)this.gridViewer.SelectedItem)).Row;
                         if (rowEdit.RowState == DataRowState.Modified)
                         {
                             AutoCADPelneren.Model.EditComponentModel.updateComponent((System.Data.DataRowView)this.gridViewer.SelectedItem, this.CurrentStage);

                         }
                         AutoCADPelneren.Model.SelectionModel.RemoveAllSelection();
                     }
                 }
             }
             catch (Exception) { }


        }

        /// <summary>
        /// Styles each row container as it loads.
        /// </summary>
        private void gridViewer_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            try
            {
                DataGrid gd = sender as DataGrid;

                if (gd != null)
                {
                    if (e.Row.Item is System.Data.DataRowView)
                    {
                        System.Data.DataRowView crow = (System.Data.DataRowView)System.Convert.ChangeType(e.Row.Item, typeof(System.Data.DataRowView));
                        // Column 1 is expected to hold the component. Rack rows are disabled and
                        // painted dark grey.
                        if (crow.Row.ItemArray[1] is Comms.PelneRenForAutoCADRackRow)
                        {
                            e.Row.IsEnabled = false;
                            e.Row.Background = System.Windows.Media.Brushes.DarkGray;
                        }
                    }
                    // Positions are looked up in m_markedIndex. This check runs last, so a marked
                    // rack row shows light blue over the grey.
                    if (this.m_markedIndex.Contains(e.Row.GetIndex()))
                    {
                        e.Row.Background = System.Windows.Media.Brushes.LightBlue;
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Drops the drawing selection when the control unloads.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {

            AutoCADPelneren.Model.SelectionModel.RemoveAllSelection();
        }

        /// <summary>
        /// Builds the same menu as the press handler, minus the child-count entry. Since both
        /// handlers clear the menu first, the items shown are those of whichever handler ran last.
        /// </summary>
        private void gridViewer_MouseRightButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                this.rightClickContextMenu.Items.Clear();
                bool ContainMarked = false;

                eraseMenu();
                if (this.gridViewer.SelectedItems.Count > 0)
                {


                    List<string> objList = new List<string>();
                    foreach (System.Data.DataRowView item in this.gridViewer.SelectedItems)
                    {


                        if (item != null)
                        {
                            string entityID = item.Row.ItemArray[0] as string;
                            if (this.m_marked.ContainsKey(entityID))
                            {
                                ContainMarked = true;
                            }
                        }
                    }

                    if (ContainMarked)
                    {
                        createUnMarkedMenu();
                        createUnMarkedAllMenu();

                    }
                    else
                    {
                        createMarkedMenu();

                    }

                }



            }
            catch (Exception) { }
        }

        private void UserControl_Unloaded_1(object sender, RoutedEventArgs e)
        {

        }

        private void gridViewer_LoadingRowDetails(object sender, DataGridRowDetailsEventArgs e)
        {

        }
    }
}
