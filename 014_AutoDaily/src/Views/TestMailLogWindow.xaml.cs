using System.Windows;

namespace AutoDaily.Views
{
    /// <summary>
    /// TestMailLogWindow.xaml の相互作用ロジック (テストメールと Google の再認証のログ、DataContext は TestMailLogWindowVM)
    /// </summary>
    public partial class TestMailLogWindow : Window
    {
        public TestMailLogWindow()
        {
            InitializeComponent();
        }
    }
}
