using System.Windows;

namespace AutoDaily.Views
{
    /// <summary>
    /// SettingsWindow.xaml の相互作用ロジック (設定、DataContext は SettingsWindowVM)
    /// </summary>
    public partial class SettingsWindow : Window
    {
        public SettingsWindow()
        {
            InitializeComponent();
        }
    }
}
