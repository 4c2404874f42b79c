/*
 * WPF window code-behind that only loads its XAML-declared content.
 */
using System.Windows;
using System.Windows.Controls;

namespace AutoCADPelneren.Forms.Editors
{
    public partial class Window1 : Window
    {
        public Window1()
        {
            InitializeComponent();
        }
    }
}
