using System.Windows;

namespace AutoDaily.Views
{
    /// <summary>
    /// UpdateWindow.xaml の相互作用ロジック (更新のお知らせ、DataContext は UpdateWindowVM)
    /// </summary>
    public partial class UpdateWindow : Window
    {
        public UpdateWindow()
        {
            InitializeComponent();
        }
    }
}
