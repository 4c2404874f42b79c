/*
 * Shows one button per wizard stage; a click asks Wizard to switch to that stage, and Higlight
 * paints the button for a given stage. Highlighting first restores every button's background to
 * the remembered default brush. It then paints the chosen button light goldenrod yellow with black
 * text, so at most one button is highlighted after each call.
 */
namespace AutoCADPelneren.CustomControl
{
   using System;
   using System.Windows;
   using System.Windows.Controls;
   using System.Windows.Documents;
   using System.Windows.Media;
   using Comms;
   /// <summary>
   /// Interaction logic for NavigationControl.xaml
   /// </summary>
   public partial class NavigationControl : System.Windows.Controls.UserControl
   {
      /// <summary>
      /// Brush used to restore unhighlighted buttons; the constructor replaces the Aqua value.
      /// </summary>
      Brush defaultColor = Brushes.Aqua;
      public NavigationControl()
      {
         InitializeComponent();
         // btnRoom's XAML background is read after InitializeComponent, so unhighlighting returns
         // buttons to the look the XAML gives them rather than Aqua.
         defaultColor = btnRoom.Background;
      }

      /// <summary>
      /// Pass the stage the wizard is on; the editors in this document call it when they load. Any
      /// exception is swallowed, so a failed highlight leaves the buttons as they were and never
      /// reaches the caller.
      /// </summary>
      public void Higlight(Stage stage)
      {
         try
         {
            // The reset runs first so the previously highlighted button loses its colour; without
            // it two buttons would stay highlighted after a stage change.
            unhilightAll();
            Brush hilightColor = Brushes.LightGoldenrodYellow;

            Brush foregroundcolor = Brushes.Black;
            switch(stage)
            {
               case Stage.Room:
                  // Right after the reset this button's background is the default brush, so the
                  // stored default keeps that same brush.
                  defaultColor = btnRoom.Background;
                  btnRoom.Background = hilightColor;
                  btnRoom.Foreground = foregroundcolor;
                  break;
               case Stage.RackRow:
                  defaultColor = btnRackrow.Background;
                  btnRackrow.Background = hilightColor;
                  btnRackrow.Foreground = foregroundcolor;
                  break;
               case Stage.CRAC:
                  defaultColor = btnCrac.Background;
                  btnCrac.Background = hilightColor;
                  btnCrac.Foreground = foregroundcolor;
                  break;
               case Stage.PDU:
                  defaultColor = btnPdu.Background;
                  btnPdu.Background = hilightColor;
                  btnPdu.Foreground = foregroundcolor;
                  break;
               case Stage.TileRow:
                  defaultColor = btnTileRow.Background;
                  btnTileRow.Background = hilightColor;
                  btnTileRow.Foreground = foregroundcolor;
                  break;
               case Stage.Block:
                  defaultColor = btnBlock.Background;
                  btnBlock.Background = hilightColor;
                  btnBlock.Foreground = foregroundcolor;
                  break;
               // Baffle, and any stage not listed such as Welcome, leaves every button at the
               // default background.
               case Stage.Baffle:
                  break;
               case Stage.Export:
                  defaultColor = btnExport.Background;
                  btnExport.Background = hilightColor;
                  btnExport.Foreground = foregroundcolor;
                  break;
               default:
                  break;
            }
         }
         catch(Exception ex)
         {
         }
      }

      /// <summary>
      /// Sets the background of each of the seven stage buttons to defaultColor.
      /// </summary>
      private void unhilightAll(Stage stage = Stage.Welcome)
      {
         try
         {
            btnRoom.Background = defaultColor;
            btnRackrow.Background = defaultColor;
            btnCrac.Background = defaultColor;
            btnPdu.Background = defaultColor;
            btnTileRow.Background = defaultColor;
            btnBlock.Background = defaultColor;
            btnExport.Background = defaultColor;

         }
         catch(Exception ex)
         {
         }
      }

      #region UI Events
      /// <summary>
      /// Each click handler only forwards its stage to Wizard.GoToStage; the button colours change
      /// when Higlight is called.
      /// </summary>
      private void btnRoom_Click(object sender, RoutedEventArgs e)
      {
         Wizard.GoToStage(Stage.Room);
      }

      private void btnRackrow_Click(object sender, RoutedEventArgs e)
      {
         Wizard.GoToStage(Stage.RackRow);
      }

      private void btnCrac_Click(object sender, RoutedEventArgs e)
      {
         Wizard.GoToStage(Stage.CRAC);
      }

      private void btnPdu_Click(object sender, RoutedEventArgs e)
      {
         Wizard.GoToStage(Stage.PDU);
      }

      private void btnTileRow_Click(object sender, RoutedEventArgs e)
      {
         Wizard.GoToStage(Stage.TileRow);
      }

      private void btnBlock_Click(object sender, RoutedEventArgs e)
      {
         Wizard.GoToStage(Stage.Block);
      }

      /// <summary>
      /// Baffle can be navigated to even though Higlight paints no button for it.
      /// </summary>
      private void btnBaffle_Click(object sender, RoutedEventArgs e)
      {
         Wizard.GoToStage(Stage.Baffle);
      }

      private void btnExport_Click(object sender, RoutedEventArgs e)
      {
         Wizard.GoToStage(Stage.Export);
      }

      #endregion
   }
}
