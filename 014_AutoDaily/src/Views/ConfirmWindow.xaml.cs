using System.Windows;

namespace AutoDaily.Views
{
    /// <summary>
    /// ConfirmWindow.xaml の相互作用ロジック (更新の確認、DataContext は ConfirmWindowVM)
    /// </summary>
    public partial class ConfirmWindow : Window
    {
        public ConfirmWindow()
        {
            InitializeComponent();
        }
    }
}
