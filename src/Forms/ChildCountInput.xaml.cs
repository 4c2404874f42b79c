/*
 * A WPF window that builds its XAML content when it is constructed from a data row view, and holds
 * handlers for window deactivation and for an apply button click.
 */
using System;
using System.Windows;

namespace AutoCADPelneren.Forms
{
    /// <summary>
    /// Interaction logic for ChildCountInput.xaml
    /// </summary>
    public partial class ChildCountInput : Window
    {

        
        public ChildCountInput(System.Data.DataRowView row)
        {
            InitializeComponent();
            
        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
        }

        private void apply_Click (object sender, RoutedEventArgs e)
        {
            
            
        }
    }
}
