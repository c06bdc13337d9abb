using System.Windows;

namespace AutoDaily.Views
{
    /// <summary>
    /// AdminMessageWindow.xaml の相互作用ロジック (管理者からのメッセージ、DataContext は TestWindowVM)
    /// </summary>
    public partial class AdminMessageWindow : Window
    {
        public AdminMessageWindow()
        {
            InitializeComponent();
        }
    }
}
