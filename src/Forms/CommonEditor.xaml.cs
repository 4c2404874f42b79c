/*
 * WPF user control with two buttons that hand off to shared code: one moves the wizard to the
 * Welcome stage through Wizard.GoToStage, the other opens help through WelcomePage.OpenHelpFile.
 */
using Autodesk.AutoCAD.Colors;
using System.Windows;
using System.Windows.Controls;

namespace AutoCADPelneren.Forms
{
    /// <summary>
    /// CommonEditor.xaml 的交互逻辑
    /// </summary>
    public partial class CommonEditor : UserControl
    {
        public CommonEditor()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Wizard.GoToStage(Stage.Welcome);
        }

        private void Help_Click(object sender, RoutedEventArgs e)
        {
            WelcomePage.OpenHelpFile();
        }
    }
}
