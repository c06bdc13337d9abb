/*
 * Code-behind for the license dialog; its constructor only loads the window's XAML-defined
 * content.
 */
using System.Windows;

namespace LicenseInput.Views
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
