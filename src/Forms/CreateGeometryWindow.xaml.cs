/*
 * WPF window whose only acting handler, button1_Click, calls RemoveEvent on the object returned by
 * CreateModeCommand.Instance(); the Closing and label Loaded handlers have empty bodies.
 */
using System.Windows;

namespace AutoCADPelneren.Forms
{
    /// <summary>
    /// CreateGeometryWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CreateGeometryWindow : Window
    {
        public CreateGeometryWindow()
        {
            InitializeComponent();
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // Nothing here closes the window, so it stays open after RemoveEvent runs.
            CreateModeCommand.Instance().RemoveEvent();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {

        }

        private void label1_Loaded(object sender, RoutedEventArgs e)
        {
         
        }
    }
}
