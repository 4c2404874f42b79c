/*
 * Lets the user pick the unit system for an export. The combo box lists AutoCAD UnitsValue entries
 * and starts on the active drawing's INSUNITS value. Choosing Undefined disables Export and shows
 * a note, and any other unit enables it. Export stores the choice on the ExportModeCommand
 * instance, closes the dialog, then runs that command.
 */
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace AutoCADPelneren.Forms.Editors
{
    /// <summary>
    /// Interaction logic for UnitSystemEditor.xaml
    /// </summary>
    public partial class UnitSystemEditor : Window
    {

        public UnitSystemEditor()
        {
            InitializeComponent();
            cmbunitBox.ItemsSource = getUnitList();
            // The starting choice comes from the active drawing's insertion units, so the
            // constructor needs an open document.
            UnitsValue currentUnits = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.Insunits;
            cmbunitBox.SelectedItem = currentUnits;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }

        #region Utils

        /// <summary>
        /// The 21 units are listed alphabetically, and Undefined sits among them rather than first
        /// or last.
        /// </summary>
        private List<UnitsValue> getUnitList()
        {
            List<UnitsValue> unitValues = new List<UnitsValue>();
            unitValues.Add(UnitsValue.Angstroms);
            unitValues.Add(UnitsValue.Astronomical);
            unitValues.Add(UnitsValue.Centimeters);
            unitValues.Add(UnitsValue.Decimeters);
            unitValues.Add(UnitsValue.Dekameters);
            unitValues.Add(UnitsValue.Feet);
            unitValues.Add(UnitsValue.Gigameters);
            unitValues.Add(UnitsValue.Hectometers);
            unitValues.Add(UnitsValue.Inches);
            unitValues.Add(UnitsValue.Kilometers);
            unitValues.Add(UnitsValue.LightYears);
            unitValues.Add(UnitsValue.Meters);
            unitValues.Add(UnitsValue.MicroInches);
            unitValues.Add(UnitsValue.Microns);
            unitValues.Add(UnitsValue.Miles);
            unitValues.Add(UnitsValue.Millimeters);
            unitValues.Add(UnitsValue.Mils);
            unitValues.Add(UnitsValue.Nanometers);
            unitValues.Add(UnitsValue.Parsecs);
            unitValues.Add(UnitsValue.Undefined);
            unitValues.Add(UnitsValue.Yards);
            return unitValues;
        }
        #endregion

        private void btnExport_Click(object sender, RoutedEventArgs e)
        {

            // This type check skips the export when nothing is selected, because SelectedItem is
            // then null.
            if (cmbunitBox.SelectedItem is UnitsValue)
            {
                ExportModeCommand.Instance().unitToDump = (UnitsValue)cmbunitBox.SelectedItem;
                // Closing first removes the dialog before the export command runs; unitToDump must
                // already be set by then.
                Close();
                ExportModeCommand.Instance().Run();
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void cmbunitBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cmbunitBox.SelectedItem is UnitsValue)
            {
                // Undefined is the only value that blocks export: the button stays disabled and
                // the note visible until another unit is picked.
                if ((UnitsValue)cmbunitBox.SelectedItem == UnitsValue.Undefined)
                {
                    btnExport.IsEnabled = false;
                    lblNote.Visibility = Visibility.Visible;
                }
                else
                {
                    btnExport.IsEnabled = true;
                    lblNote.Visibility = Visibility.Hidden;
                }
            }
        }
    }
}
