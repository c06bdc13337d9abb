using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using AutoDaily.ViewModels;
using AutoDaily.Views;
using Forms = System.Windows.Forms;

namespace AutoDaily
{
    /// <summary>
    /// MainWindowEx.xaml の相互作用ロジック (起動ウィンドウ、DataContext は MainWindowVM)。
    /// タスクトレイのアイコンを持ち、閉じるボタンではトレイに隠れる。
    /// </summary>
    public partial class MainWindowEx : Window, IMainVew
    {
        private const int BALLOON_TIMEOUT = 5000;

        private readonly Forms.NotifyIcon notifyIcon;
        private bool exiting;

        public MainWindowEx()
        {
            InitializeComponent();
            ((MainWindowVM)DataContext).View = this;

            var menu = new Forms.ContextMenuStrip();
            menu.Items.Add(Properties.Resources.UiTextShow, null, (sender, e) => ShowApp());
            menu.Items.Add(Properties.Resources.UiTextExit, null, (sender, e) => ((MainWindowVM)DataContext).ExitApp());
            using (var stream = Application.GetResourceStream(new Uri("pack://application:,,,/Images/TrayIcon_16x16.png")).Stream)
            using (var bitmap = new System.Drawing.Bitmap(stream))
            {
                notifyIcon = new Forms.NotifyIcon
                {
                    Icon = System.Drawing.Icon.FromHandle(bitmap.GetHicon()),
                    Text = GlobalParams.ProductName,
                    ContextMenuStrip = menu,
                    // 管理者がトレイアイコンを隠す設定にしたときは出さない (再度の起動で表示する)
                    Visible = !GlobalSettings.User.HideTaskTrayIcon
                };
            }
            notifyIcon.DoubleClick += (sender, e) => ShowApp();
        }

        public void ShowBalloonTip()
        {
            ShowCustomBalloonTip(Properties.Resources.UiMsgReportsUsage);
        }

        public void ShowCustomBalloonTip(string message)
        {
            Dispatcher.Invoke(() => notifyIcon.ShowBalloonTip(BALLOON_TIMEOUT, GlobalParams.ProductName, message, Forms.ToolTipIcon.Info));
        }

        /// <summary>
        /// メールスロットの受信スレッドからも呼ばれるので UI スレッドで表示する
        /// </summary>
        public void ShowApp()
        {
            Dispatcher.Invoke(() =>
            {
                Show();
                if (WindowState == WindowState.Minimized)
                {
                    WindowState = WindowState.Normal;
                }
                Activate();
            });
        }

        /// <summary>
        /// MainWindowVM.ExitApp から呼ばれる (ログオフ時は SystemEvents のスレッドから)。
        /// メインウィンドウを閉じるとアプリケーションが終了する (ShutdownMode.OnMainWindowClose)。
        /// </summary>
        public void ExitApp()
        {
            Dispatcher.Invoke(() =>
            {
                exiting = true;
                notifyIcon.Dispose();
                Close();
            });
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (!exiting)
            {
                e.Cancel = true;
                Hide();
            }
        }

        private void ReportNow_Click(object sender, RoutedEventArgs e)
        {
            new DailyReportWindow { Owner = this }.ShowDialog();
        }

        private void History_Click(object sender, RoutedEventArgs e)
        {
            new HistoryWindow { Owner = this }.ShowDialog();
        }

        private void AdminMessage_Click(object sender, RoutedEventArgs e)
        {
            new AdminMessageWindow { Owner = this }.ShowDialog();
        }

        /// <summary>
        /// MailVM はテストメールの間この画面を隠し、ShowDialog で表示し直すので、モーダルで開く
        /// </summary>
        private void Settings_Click(object sender, RoutedEventArgs e)
        {
            new SettingsWindow { Owner = this }.ShowDialog();
        }

        private void UpdateCheck_Click(object sender, RoutedEventArgs e)
        {
            ShowConfirmWindow(new ConfirmWindowVM());
        }

        /// <summary>
        /// 更新の確認画面 (confirm はダウンロードリストを確認済み)。ConfirmWindowVM.Download は閉じる要求を出すだけなので、それで閉じられ、
        /// 新しいバージョンがあれば MainWindowVM が別スレッドで取得してセットアップを起動する
        /// </summary>
        public void ShowConfirmWindow(ConfirmWindowVM confirm)
        {
            Dispatcher.Invoke(() =>
            {
                var window = new ConfirmWindow { Owner = this, DataContext = confirm };
                var download = false;
                confirm.Messenger.Raised += (sender, e) => download = true;
                window.ShowDialog();
                if (download && confirm.NewVersionExist)
                {
                    var vm = (MainWindowVM)DataContext;
                    Task.Factory.StartNew(() => vm.InstallUpdate(confirm.DownloadListInfo));
                }
            });
        }

        /// <summary>
        /// 隠れてダウンロードした更新があることを知らせる (閉じるとセットアップを起動する)
        /// </summary>
        public void ShowUpdateWindow()
        {
            Dispatcher.Invoke(() => new UpdateWindow { Owner = this }.ShowDialog());
        }
    }
}
