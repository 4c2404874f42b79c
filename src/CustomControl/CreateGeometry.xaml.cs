/*
 * WPF panel for choosing the creation mode, Drawing or Selection, of a component. On load it tells
 * the shared CreateModeCommand which kind to create, subscribes to its mode-over and
 * object-created events, and sets the radios to match the current mode. Checking a radio writes
 * the mode back and calls InvokeAllAttachedEvent, and both radios are cleared when the mode ends.
 * For a room, the height box edits the room's top bound.
 */
using AutoCADPelneren.Comms;
using AutoCADPelneren.Model;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using AutoCADPelneren.Forms;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace AutoCADPelneren.CustomControl
{
   /// <summary>
   /// Interaction logic for CreateGeometry.xaml
   /// </summary>
   public partial class CreateGeometry : UserControl
   {
      public CreateGeometry()
      {
         this.InitializeComponent();
      }

      PelneRenForAutoCADComponent m_PelneRenForAutoCADComponent = null;
      public double ComponentHeight
      {
         get;
         set;
      }

      private CreateGeometryWindow win;
      /// <summary>
      /// Kind passed to CreateModeCommand on load; it is CRAC unless the host sets another value
      /// before then.
      /// </summary>
      public ComponentTypes compType = ComponentTypes.CRAC;

      /// <summary>
      /// Setting a radio's IsChecked to true here raises its Checked handler, which writes the same
      /// mode back and calls InvokeAllAttachedEvent.
      /// </summary>
      private void UserControl_Loaded(object sender, RoutedEventArgs e)
      {
         try
         {
            CreateModeCommand.Instance().ComponentCreated = compType;
            CreateModeCommand.Instance().m_ModeOver += CreateGeometry_m_ModeOver;
            CreateModeCommand.ObjectCreated += CreateModeCommand_ObjectCreated;

            switch (CreateModeCommand.Instance().ChoseCreationMode)
            {
               case ChoseSelectionMode.None:
                  {
                     internalSelectionRadio.IsChecked = false;
                     diagonalOppositeRadio.IsChecked = false;
                     break;
                  }
               case ChoseSelectionMode.Drawing:
                  {
                     internalSelectionRadio.IsChecked = false;
                     diagonalOppositeRadio.IsChecked = true;
                     break;
                  }
               case ChoseSelectionMode.Selection:
                  {
                     internalSelectionRadio.IsChecked = true;
                     diagonalOppositeRadio.IsChecked = false;
                     break;
                  }
               default:
                  break;
            }
         }
         catch (Exception)
         {
         }
      }

      private void diagonalOppositeRadio_Checked(object sender, RoutedEventArgs e)
      {
         setDiagonal();
      }

      /// <summary>
      /// WPF raises Checked only when the value changes, so setting the already checked radio again
      /// does not call this method a second time.
      /// </summary>
      private void setDiagonal()
      {
         try
         {
            CreateModeCommand.Instance().ChoseCreationMode = ChoseSelectionMode.Drawing;
            diagonalOppositeRadio.IsChecked = true;
            CreateModeCommand.Instance().InvokeAllAttachedEvent();
         }
         catch (Exception)
         {
         }
      }

      private void setInternal()
      {
         try
         {
            CreateModeCommand.Instance().ChoseCreationMode = ChoseSelectionMode.Selection;
            internalSelectionRadio.IsChecked = true;
            CreateModeCommand.Instance().InvokeAllAttachedEvent();
         }
         catch (Exception)
         {
         }
      }

      private void internalSelectionRadio_Checked(object sender, RoutedEventArgs e)
      {
         setInternal();
      }

      /// <summary>
      /// Only rooms take their height from this box. A positive value becomes the room's
      /// BoundsMax.Y as typed, without unit conversion. Zero or a negative value is replaced by the
      /// current BoundsMax.Y, so typing 0 over 3 puts 3 back.
      /// </summary>
      private void heightNumericInput_LostFocus(object sender, RoutedEventArgs e)
      {
         try
         {
            if (this.compType == ComponentTypes.Room)
            {
               if (sender is ControlLib.NumericUpDown)
               {
                  double newHeight = Convert.ToDouble((sender as ControlLib.NumericUpDown).Value);
                  if (PelneRenForAutoCADDocument.Doucument.Room != null)
                  {
                     if (newHeight > 0)
                     {
                        PelneRenForAutoCADDocument.Doucument.Room.BoundsMax.Y = Convert.ToDouble((sender as ControlLib.NumericUpDown).Value);
                     }
                     else
                     {
                        (sender as ControlLib.NumericUpDown).Value = PelneRenForAutoCADDocument.Doucument.Room.BoundsMax.Y;
                     }
                  }
               }
            }
         }
         catch (Exception)
         {
         }
      }


      /// <summary>
      /// Runs when CreateModeCommand reports that the mode is over: it clears both radios and hides
      /// the helper window if one is set.
      /// </summary>
      public void CreateGeometry_m_ModeOver()
      {
         try
         {
            internalSelectionRadio.IsChecked = false;
            diagonalOppositeRadio.IsChecked = false;
            if (win != null)
            {
               win.Hide();
            }
         }
         catch (Exception)
         {
         }
      }

      /// <summary>
      /// Keeps the last component that CreateModeCommand reports as created; each new one replaces
      /// it.
      /// </summary>
      public void CreateModeCommand_ObjectCreated(PelneRenForAutoCADComponent comp)
      {
         try
         {
            m_PelneRenForAutoCADComponent = comp;
         }
         catch (Exception)
         {
         }
      }

      /// <summary>
      /// Checking the diagonal radio raises its Checked handler, so the mode also switches to
      /// Drawing.
      /// </summary>
      public void DisabledInternalSelection()
      {
         this.internalSelectionRadio.IsEnabled = false;
         this.diagonalOppositeRadio.IsChecked = true;
      }
   }
}
