/*
 * Tile-row stage editor in which a grid lists tile rows from Wizard.CreateTable, and selecting
 * rows selects the matching drawing objects by their first-column id. On load it highlights the
 * tile-row stage and sets create mode to tile rows with a template carrying the entered percent
 * open area. It also subscribes to object creation so the grid reloads when a tile row is created;
 * unloading drops that subscription and clears the selection. Bookkeeping columns are hidden, a
 * right-click menu erases the selected rows from drawing, document and grid, and a toggle hides or
 * shows tile-row geometry.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Autodesk.AutoCAD.Internal;
using System.Windows.Controls;
using AutoCADPelneren.Model;
using System.Windows.Input;
using System.Windows;
namespace AutoCADPelneren.Forms.Editors
{
   /// <summary>
   /// Interaction logic for TileEditor.xaml
   /// </summary>
   public partial class TileEditor : System.Windows.Controls.UserControl
   {
      public TileEditor()
      {
         InitializeComponent();
      }

      private void UserControl_MouseLeave(object sender, MouseEventArgs e)
      {
         Utils.SetFocusToDwgView();
      }

      /// <summary>
      /// Runs from UserControl_Loaded, so these steps repeat each time WPF loads the control; each
      /// run adds one ObjectCreated subscription and UserControl_Unloaded removes one.
      /// </summary>
      public void Load()
      {
         try
         {
            ComponentTypes comp = ComponentTypes.TileRow;
            Stage stage = Stage.TileRow;
            commonEditor.navigationControl1.Higlight(stage);


            // Binding ItemsSource to a fresh table's DefaultView is how every refresh in this
            // editor reloads the grid.
            gridViewer.ItemsSource = Wizard.CreateTable(comp).DefaultView;
            gridViewer.InvalidateVisual();
            createGeometry.compType = comp;
            // Template for new tile rows, handed to CreateModeCommand as
            // DuplicateTheComponentValues. With open area 25 it carries PercentOpenArea 25; with 0
            // or less, PercentOpenArea keeps the new object's default and BoundsMax.Y is set to 0.
            Comms.PelneRenForAutoCADTileRow tile = new Comms.PelneRenForAutoCADTileRow();
            if(openAreaNumeric.Value>0)
            {
               tile.PercentOpenArea = openAreaNumeric.Value;
            }
            else
            {
               tile.BoundsMax.Y = 0;
            }
            CreateModeCommand.DuplicateTheComponentValues = tile;
            CreateModeCommand.ObjectCreated += new CreateModeCommand.ObjectCreate(CreateModeCommand_ObjectCreated);

            if(AutoCADPelneren.Model.HideComponent.ComponetVisible(ComponentTypes.TileRow))
            {
                m_Visible = true;
            }
            else
            {
                m_Visible = false;
            }
         }
         catch(Exception ex)
         {

         }
      }
      /// <summary>
      /// Whether tile-row geometry is shown; Load resyncs it from the model and
      /// hideTileOverlay_Click flips it.
      /// </summary>
      private bool m_Visible =true;
      private void UserControl_Loaded(object sender, RoutedEventArgs e)
      {
         Load();
      }

      /// <summary>
      /// Rebinds the grid to the table for the given component type, which need not be tile rows.
      /// </summary>
      public void ComponentEditor_refreshGrid(ComponentTypes types)
      {
         try
         {
            gridViewer.ItemsSource = Wizard.CreateTable(types).DefaultView;
         }
         catch(Exception ex)
         {
         }
      }

      private void editGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
      {
         try
         {
            Wizard.GoToEdit(Stage.TileRow);
         }
         catch(Exception ex)
         {
         }
      }

      private void gridViewer_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
      {
         try
         {
            // An empty selection leaves the drawing selection untouched.
            if(gridViewer.SelectedItems.Count>0)
            {
               try
               {
                  List<string> items = new List<string>();
                  foreach(DataRowView item in gridViewer.SelectedItems)
                  {
                     if(item!=null)
                     {
                        // The first column is read as the object id; a value that isn't a string
                        // adds null to the list.
                        string id = item.Row.ItemArray[0] as string;
                        items.Add(id);
                     }
                  }

                  SelectionModel.SelectObject(items);
               }
               catch(Exception ex)
               {
               }
            }
         }
         catch(Exception ex)
         {
         }
      }
      
      
      /// <summary>
      /// Columns headed EntityID, SS# or PelneRenForAutoCADComponent are hidden, but their data
      /// stays in the rows, so Erase_Click can still read the id and component.
      /// </summary>
      private void gridViewer_Loaded(object sender, RoutedEventArgs e)
      {
         try
         {
            DataGrid d = sender as DataGrid;
            if(d!=null)
            {
               foreach(DataGridColumn i in d.Columns)
               {
                  if(i.Header.ToString()=="EntityID"|| i.Header.ToString()=="SS#")
                  {
                     i.Visibility = System.Windows.Visibility.Hidden;
                  }
                  if(i.Header.ToString()== "PelneRenForAutoCADComponent" ||i.Header.ToString()=="SS#")
                  {
                     i.Visibility = System.Windows.Visibility.Hidden;
                  }
               }
            }
         }
         catch(Exception ex)
         {
         }
      }

      /// <summary>
      /// Column hiding is repeated for every row loaded, so columns generated after the grid's
      /// Loaded event, such as after a rebind, are hidden too.
      /// </summary>
      private void gridViewer_LoadingRow(object sender, DataGridRowEventArgs e)
      {
         try
         {
            DataGrid d = sender as DataGrid;
            if(d != null)
            {
               foreach(DataGridColumn i in d.Columns)
               {
                  if(i.Header.ToString() == "EntityID"|| i.Header.ToString()=="SS#")
                  {
                     i.Visibility = System.Windows.Visibility.Hidden;
                  }
                  if(i.Header.ToString()=="PelneRenForAutoCADComponent" ||i.Header.ToString()=="SS#")
                  {
                     i.Visibility = System.Windows.Visibility.Hidden;
                  }
               }
            }
         }
         catch(Exception ex)
         {
         }
      }

      /// <summary>
      /// Reloads the tile-row table; unlike RoomEditor.RefreshPanel it doesn't change the wizard
      /// stage.
      /// </summary>
      public void RefreshPanel()
      {
         try
         {
            gridViewer.ItemsSource = Wizard.CreateTable(ComponentTypes.TileRow).DefaultView;
            gridViewer.InvalidateVisual();
         }
         catch(Exception ex)
         {
         }
      }

      private void UserControl_Unloaded(object sender, RoutedEventArgs e)
      {
         // Removing a newly built delegate works because delegate equality compares target and
         // method, so this detaches the handler added in Load.
         CreateModeCommand.ObjectCreated -= new CreateModeCommand.ObjectCreate(CreateModeCommand_ObjectCreated);
         // Clears the drawing selection made through the grid.
         SelectionModel.RemoveAllSelection();
      }

      private void button1_Click(object sender, RoutedEventArgs e)
      {
         // Runs the activate-mode command through its shared Instance().
         ActivateModeCommand.Instance().Run(); 
      }

      private void editTileRow_Click(object sender, RoutedEventArgs e)
      {
         Wizard.GoToEdit(Stage.TileRow);
      }

      private void hideTileOverlay_Click(object sender, RoutedEventArgs e)
      {
         if(m_Visible)
         {
            AutoCADPelneren.Model.HideComponent.HideComponentOfType(ComponentTypes.TileRow);
            m_Visible = false;

         }
         else
         {
            AutoCADPelneren.Model.HideComponent.ShowComponentOfType(ComponentTypes.TileRow);
            m_Visible = true;
         }
      }

      /// <summary>
      /// Leaving the open-area field refreshes the creation template.
      /// </summary>
      private void openAreaNumeric_MouseLeave(object sender, MouseEventArgs e)
      {
         setDefaultValues();
      }

      /// <summary>
      /// A positive value replaces the template with a new tile row carrying that open area; zero
      /// or less keeps the previous template.
      /// </summary>
      private void setDefaultValues()
      {
         try
         {
            if(openAreaNumeric.Value>0)
            {
               Comms.PelneRenForAutoCADTileRow tile = new Comms.PelneRenForAutoCADTileRow();
               tile.PercentOpenArea = openAreaNumeric.Value;
               CreateModeCommand.DuplicateTheComponentValues = tile;
            }
            else
            {

            }
         }
         catch(Exception ex)
         {
         }
      }

      public void CreateModeCommand_ObjectCreated(Comms.PelneRenForAutoCADComponent comp)
      {
         try
         {
            // Only tile-row creations reload the grid; other component types are ignored.
            if(comp is Comms.PelneRenForAutoCADTileRow)
            {
               gridViewer.ItemsSource = Wizard.CreateTable(ComponentTypes.TileRow).DefaultView;
               gridViewer.InvalidateVisual();
            }
         }
         catch(Exception ex)
         {
         }
      }

      private void gridViewer_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
      {
         // The menu is cleared and rebuilt on each right-click, so it holds exactly one Erase item
         // and click handlers don't pile up.
         this.rightClickContextMenu.Items.Clear();
         eraseMenu();
      }

      private void eraseMenu()
      {
         System.Windows.Controls.MenuItem eraseItem = new MenuItem();
         eraseItem.Header = "Erase";
         eraseItem.Click +=new RoutedEventHandler(Erase_Click);
         this.rightClickContextMenu.Items.Add(eraseItem);
      }

      private void Erase_Click(object sender, RoutedEventArgs e)
      {
         try
         {
            // Rows are collected and deleted after the loop, since deleting while enumerating
            // SelectedItems would change that collection mid-iteration.
            List<DataRowView> rowCollection = new List<DataRowView>();
            foreach(DataRowView item in gridViewer.SelectedItems)
            {
               if(item!=null)
               {
                  if(item != null)
                  {
                     // For each row, attached components are removed first, then the drawing
                     // entity by id, then the component from the document.
                     string id = item["EntityId"] as string;
                     Comms.PelneRenForAutoCADComponent document = item["PelneRenForAutoCADComponent"] as Comms.PelneRenForAutoCADComponent;
                     Comms.PelneRenForAutoCADComponent com = item["PelneRenForAutoCADComponent"] as Comms.PelneRenForAutoCADComponent;
                     Comms.PelneRenForAutoCADDocument.Doucument.RemovedAttachedComponentWith(com);
                     EntityManager.RemoveEntity(id);
                     Comms.PelneRenForAutoCADDocument.Doucument.RemoveFromDocument(document);
                     rowCollection.Add(item);
                  }
               }
            }
            for(int i = 0; i < rowCollection.Count; i++)
            {
               DataRowView row = rowCollection[i];
               // Delete marks the row deleted in the bound table, which drops it from the grid's
               // view.
               row.Delete();
            }

         }
         catch(Exception ex)
         {
         }
      }
   }
}
