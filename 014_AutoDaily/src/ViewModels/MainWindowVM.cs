using AutoDailyDevKit;
using Livet;

namespace AutoDaily.ViewModels
{
    /// <summary>
    /// 起動画面 (タスクトレイ) の ViewModel。画面は View (IMainVew) として自分を渡す。
    /// </summary>
    public class MainWindowVM : ViewModel
    {
        private MailslotReceiver showAppReceiver;
        private MailslotReceiver appExitReceiver;

        public IMainVew View { get; set; }

        /// <summary>
        /// 二つ目の起動が書く表示要求 (SHOW_APP_MAILSLOT_NAME) を受ける。
        /// 受信はタイマーのスレッドなので、View.ShowApp は UI スレッドに移して表示する。
        /// </summary>
        public void Initialize()
        {
            showAppReceiver = MailslotReceiver.Create(GlobalParams.SHOW_APP_MAILSLOT_NAME, m => AutoDailyLogger.Log.Info(m));
            showAppReceiver.Init<ShowAppInfo>(info =>
            {
                if (info.showApp)
                {
                    ShowApp();
                }
            });

            // 管理者設定などが CommonFunc.EndCurrentSessionProcess で書く終了要求を受ける
            appExitReceiver = MailslotReceiver.Create(AutoDailyDevKit.GlobalParams.PASOLOG_EXIT_MAILSLOT_NAME, m => AutoDailyLogger.Log.Info(m));
            appExitReceiver.Init<AppExitInfo>(info =>
            {
                if (info.appExit)
                {
                    ExitApp();
                }
            });
        }

        public void ShowApp()
        {
            View?.ShowApp();
        }

        /// <summary>
        /// 受信と監視を止めて画面を閉じる (ログオフ・シャットダウン時も呼ばれる)
        /// </summary>
        public void ExitApp()
        {
            showAppReceiver?.Uninit();
            showAppReceiver = null;
            appExitReceiver?.Uninit();
            appExitReceiver = null;
            Helper.ManagerHelper.Instance.Stop();
            View?.ExitApp();
        }
    }
}
