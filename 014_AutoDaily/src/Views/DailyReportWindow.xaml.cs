using System.Windows;
using AutoDaily.ViewModels;

namespace AutoDaily.Views
{
    /// <summary>
    /// DailyReportWindow.xaml の相互作用ロジック (今すぐレポートを送信、DataContext は DailyReportWindowVM)
    /// </summary>
    public partial class DailyReportWindow : Window, IView
    {
        public DailyReportWindow()
        {
            // The XAML must set a DailyReportWindowVM as DataContext; otherwise the cast below
            // throws.
            InitializeComponent();
            ((DailyReportWindowVM)DataContext).View = this;
        }

        /// <summary>
        /// Lets the view model close this window through IView.
        /// </summary>
        public void CloseWindow()
        {
            Close();
        }
    }
}
