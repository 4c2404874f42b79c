/*
 * Room-stage editor that shows the room's total height and its return and supply plenum heights.
 * Edits are written back to the document's room, and the model is then asked to update it. The
 * constructor reads the shared document room, adds the current length unit to the height labels,
 * and subscribes to the object-creation and wizard-refresh events. Once a component is created,
 * the plenum inputs and the navigation bar become enabled. A toggle button hides or shows room
 * geometry, and its state is resynced from the model each time the control loads.
 */
using System;
using ControlLib;
using Autodesk.AutoCAD.Internal;
using System.Windows.Input;
using System.Windows;

namespace AutoCADPelneren.Forms.Editors
{
    /// <summary>
    /// Interaction logic for RoomEditor.xaml
    /// </summary>
    public partial class RoomEditor : System.Windows.Controls.UserControl
    {
        #region Methods Implementation


      /// <summary>
      /// Keyboard focus goes back to the drawing when the pointer leaves the panel.
      /// </summary>
      private void UserControl_MouseLeave(object sender, MouseEventArgs e)
      {
         Utils.SetFocusToDwgView();
      }
        #endregion
        /// <summary>
        /// Room this editor shows: the document's room when one exists, otherwise the object
        /// returned by Instance().
        /// </summary>
        private Comms.PelneRenForAutoCADRoom m_room;
        /// <summary>
        /// Tracks whether room geometry is shown; hideRoomOverlay_Click flips it and
        /// UserControl_Loaded resets it from the model.
        /// </summary>
        private bool m_Visible = true;
        public RoomEditor()
        {
            try
            {
                InitializeComponent();
                // The handler doesn't check the component's type, so creating any component
                // enables the room inputs.
                CreateModeCommand.ObjectCreated += new CreateModeCommand.ObjectCreate(CreateModeCommand_ObjectCreated);
                createGeometry.compType = ComponentTypes.Room;
                if (Comms.PelneRenForAutoCADDocument.Doucument.Room != null)
                {
                    m_room = Comms.PelneRenForAutoCADDocument.Doucument.Room as Comms.PelneRenForAutoCADRoom;
                    // Unit suffixes are added only when a room already exists, so each label reads
                    // its XAML text followed by the unit in brackets.
                    lblHeight.Content = lblHeight.Content + " (" + Wizard.GetPresentUnitForLength() + ")";
                    lblReturnplenum.Content = lblReturnplenum.Content + " (" + Wizard.GetPresentUnitForLength() + ")";
                    lblSupplyPlenum.Content = lblSupplyPlenum.Content + " (" + Wizard.GetPresentUnitForLength() + ")";
                    if (m_room != null)
                    {
                        // Height is the vertical extent of the room's bounds; for example,
                        // BoundsMin.Y 0 and BoundsMax.Y 3 give 3.
                        heightNumeric.Value =m_room.BoundsMax.Y - m_room.BoundsMin.Y;
                    }
                    else
                    {
                        heightNumeric.Value = 0;
                    }
                    retunPlennumHeightTxt.Value = m_room.ReturnHeight;
                    supplyPlennumHeightTxt.Value = m_room.SupplyHeight;
                }
                else
                {
                    // Without a document room the fields keep their XAML values.
                    m_room = Comms.PelneRenForAutoCADRoom.Instance();
                }
                // Each constructed editor adds its own handler to the wizard's refresh event.
                Wizard.PelneRenForAutoCADRefresh += new Wizard.RefreshPanel(RefreshPanel);
            }
            catch (Exception)
            {
            }
        }
        public void RefreshPanel()
        {
            // Answers a wizard refresh by re-entering the current stage through Wizard.
            Wizard.GoToCurrentStage();
        }
        public void CreateModeCommand_ObjectCreated(Comms.PelneRenForAutoCADComponent comp)
        {
            retunPlennumHeightTxt.IsEnabled = true;
            supplyPlennumHeightTxt.IsEnabled = true;
            this.commonEditor.navigationControl1.IsEnabled = true;
        }
        private void retunPlennumHeightTxt_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is NumericUpDown)
                {
                    // Only positive values are accepted. Entering 0.6 stores 0.6 as ReturnHeight
                    // and calls updateRoom, while 0 or -1 puts the room's stored ReturnHeight back
                    // into the control.
                    double a =Convert.ToDouble((sender as NumericUpDown).Value);
                    // Without a document room the typed value is neither stored nor reverted.
                    if (Comms.PelneRenForAutoCADDocument.Doucument.Room != null)
                    {
                        if (a > 0)
                        {
                            (Comms.PelneRenForAutoCADDocument.Doucument.Room as Comms.PelneRenForAutoCADRoom).ReturnHeight = Convert.ToDouble((sender as NumericUpDown).Value);
                            Model.EditComponentModel.updateRoom();
                        }
                        else
                        {
                            (sender as NumericUpDown).Value = (Comms.PelneRenForAutoCADDocument.Doucument.Room as Comms.PelneRenForAutoCADRoom).ReturnHeight;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void supplyPlennumHeightTxt_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is NumericUpDown)
                {
                    // Same rule as the return plenum: positive values go to SupplyHeight, and
                    // anything else is replaced by the stored value.
                    double a = Convert.ToDouble((sender as NumericUpDown).Value);
                    if (Comms.PelneRenForAutoCADDocument.Doucument.Room != null)
                    {
                        if (a>0)
                        {
                            (Comms.PelneRenForAutoCADDocument.Doucument.Room as Comms.PelneRenForAutoCADRoom).SupplyHeight = Convert.ToDouble((sender as NumericUpDown).Value);
                            Model.EditComponentModel.updateRoom();
                        }
                        else
                        {
                            (sender as NumericUpDown).Value = (Comms.PelneRenForAutoCADDocument.Doucument.Room as Comms.PelneRenForAutoCADRoom).SupplyHeight;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Height is committed both when the pointer leaves and when focus leaves, so the value is
        /// saved even if the control never loses focus.
        /// </summary>
        private void heightNumeric_MouseLeave(object sender, MouseEventArgs e)
        {
            setheight(sender);
        }


        private void heightNumeric_LostFocus(object sender, RoutedEventArgs e)
        {
            setheight(sender);
        }
        /// <summary>
        /// Positive values are written to the room's BoundsMax.Y and pushed through updateRoom,
        /// while zero or negative values restore the control from BoundsMax.Y. Exceptions are
        /// discarded, so nothing is reported to the user.
        /// </summary>
        private void setheight(object sender)
        {
            try
            {
                if (sender is NumericUpDown)
                {
                    double a = Convert.ToDouble((sender as NumericUpDown).Value);
                    if (Comms.PelneRenForAutoCADDocument.Doucument.Room != null)
                    {
                        if (a > 0)
                        {
                            (Comms.PelneRenForAutoCADDocument.Doucument.Room as Comms.PelneRenForAutoCADRoom).BoundsMax.Y = Convert.ToDouble((sender as NumericUpDown).Value);
                            Model.EditComponentModel.updateRoom();
                        }
                        else
                        {
                            (sender as NumericUpDown).Value = (Comms.PelneRenForAutoCADDocument.Doucument.Room as Comms.PelneRenForAutoCADRoom).BoundsMax.Y;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Each click flips between hiding and showing every room component in the model.
        /// </summary>
        private void hideRoomOverlay_Click(object sender, RoutedEventArgs e)
        {
            if (m_Visible)
            {
                Model.HideComponent.HideComponentOfType(ComponentTypes.Room);
                m_Visible = false;
            }
            else
            {
                Model.HideComponent.ShowComponentOfType(ComponentTypes.Room);
                m_Visible = true;
            }
        }

        /// <summary>
        /// Marks Room on the navigation bar and syncs m_Visible with the model, so the first toggle
        /// click after loading acts on the real visibility.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            commonEditor.navigationControl1.Higlight(Stage.Room);
            if (Model.HideComponent.ComponetVisible(ComponentTypes.Room))
            {
                m_Visible = true;
            }
            else
            {
                m_Visible = false;
            }
        }

    }
}
