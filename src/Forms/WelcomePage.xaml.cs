/*
 * A WPF user control whose overlay buttons pass ComponentTypes.Component to HideComponent's show
 * and hide calls, and whose hyperlink opens the plug-in's PDF quick reference guide through the
 * shell.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using AutoCADPelneren.Model;

namespace AutoCADPelneren.Forms
{
    /// <summary>
    /// Interaction logic for WelcomePage.xaml
    /// </summary>
    public partial class WelcomePage : UserControl
    {
        public WelcomePage()
        {
            InitializeComponent();
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {


        }

        private void showOverlay_Click(object sender, RoutedEventArgs e)
        {
            HideComponent.ShowComponentOfType(ComponentTypes.Component);
        }

        private void hideOverlay_Click(object sender, RoutedEventArgs e)
        {
            HideComponent.HideComponentOfType(ComponentTypes.Component);
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            OpenHelpFile();
        }

        /// <summary>
        /// Public and static, so code outside this control can open the guide too.
        /// </summary>
        public static void OpenHelpFile()
        {
            try
            {
                string keyOne = "%ProgramData%\\Autodesk\\ApplicationPlugins\\PelneRenForAutoCAD.Bundle\\Contents\\Resources";
                // Expands %ProgramData% to the machine's ProgramData folder so the path points
                // into the installed bundle's Resources folder.
                keyOne = Environment.ExpandEnvironmentVariables(keyOne);
                //Open the pdf document
                Process.Start(keyOne + "\\Quick_Reference_Guide_for_PelneRen_For_AutoCAD.pdf");
            }
            catch (Exception)
            {
                // Any exception from expanding the path or starting the process, not only a
                // missing file, ends here with the same message.
                MessageBox.Show("File Not Found!");
            }
        }



    }
}
