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
            // 管理者が設定ボタンを隠す設定にしたときは出さない
            SettingsButton.Visibility = GlobalSettings.User.HideSettingButton ? Visibility.Collapsed : Visibility.Visible;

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

        /// <summary>
        /// レポート送信のタスクからも呼ばれる。ExitApp はそのタスクの終了を待つので、UI スレッドを待たない
        /// </summary>
        public void ShowCustomBalloonTip(string message)
        {
            Dispatcher.BeginInvoke(new Action(() => notifyIcon.ShowBalloonTip(BALLOON_TIMEOUT, GlobalParams.ProductName, message, Forms.ToolTipIcon.Info)));
        }

        /// <summary>
        /// 定時のレポート送信の失敗を知らせる (レポート送信のタスクを待たせない)。「次回から表示しない」は NoShowDialogBoxAnymore[type] に保存する
        /// </summary>
        public void ShowMailSubmitFailed(EnumReportType type)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                var win = new MessageBoxCheck { Title = GlobalParams.ProductName };
                var vm = (MessageBoxCheckVM)win.DataContext;
                vm.Message = Properties.Resources.UiTextMailSubmitFailed;
                if (win.ShowDialog() == true)
                {
                    GlobalSettings.User.NoShowDialogBoxAnymore[(int)type] = vm.NoShowAnymore;
                    CommonFunc.WriteUserSettings(GlobalSettings.User);
                }
            }));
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
