using System.Windows;
using System.Windows.Controls;
using AutoDaily.ViewModels;

namespace AutoDaily.Views
{
    /// <summary>
    /// HistoryWindow.xaml の相互作用ロジック (印刷・USB・メール送信の履歴、各タブの DataContext がそのビューモデル)
    /// </summary>
    public partial class HistoryWindow : Window
    {
        public HistoryWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// タブを選んだときに印刷履歴と USB 履歴の Selected() を呼ぶ。
        /// 一覧の行の選択も SelectionChanged として上がってくるので、タブ自身の変更だけを扱う。
        /// </summary>
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.OriginalSource != sender)
            {
                return;
            }
            var viewModel = ((TabItem)((TabControl)sender).SelectedItem).DataContext;
            (viewModel as PrinterHistoryVM)?.Selected();
            (viewModel as UsbHistoryVM)?.Selected();
        }
    }
}
