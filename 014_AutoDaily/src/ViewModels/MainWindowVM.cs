using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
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

            Tasks.Instance.View = View;
            Tasks.Instance.InfoReader = (AutoDailyStorage.IInfoReader)App.Current.Properties["StorageManager"];
            Tasks.Instance.Start();

            Task.Factory.StartNew(UpdateProc);
        }

        /// <summary>
        /// 起動後の更新処理。NO_UPDATE は確認しない。ほかはダウンロードリストを確認して処理日時を設定に記録し、
        /// 新しいバージョンがあれば UPDATE_AUTOMATICALLY は確認画面で知らせ、
        /// UPDATE_MANUALLY は隠れてダウンロードし、更新画面のあとセットアップを起動する。
        /// </summary>
        public void UpdateProc()
        {
            try
            {
                var user = GlobalSettings.User;
                if (user.UpdateType == (int)EnumUpdateType.NO_UPDATE)
                {
                    return;
                }
                var confirm = new ConfirmWindowVM();
                user.LastUpdateProcDateTime = DateTime.Now;
                CommonFunc.WriteUserSettings(user);
                if (!confirm.NewVersionExist)
                {
                    return;
                }
                if (user.UpdateType == (int)EnumUpdateType.UPDATE_AUTOMATICALLY)
                {
                    View?.ShowConfirmWindow(confirm);
                    return;
                }
                string setupFilePath;
                if (DownloadUpdate(confirm.DownloadListInfo, out setupFilePath))
                {
                    View?.ShowUpdateWindow();
                    StartSetup(setupFilePath);
                }
            }
            catch (Exception ex)
            {
                AutoDailyLogger.Log.Error("UpdateProc error", ex);
            }
        }

        /// <summary>
        /// 確認画面がダウンロードで閉じられたとき、パッケージを取得して確かめ、セットアップを起動する
        /// </summary>
        public void InstallUpdate(DownloadListInfo info)
        {
            string setupFilePath;
            if (DownloadUpdate(info, out setupFilePath))
            {
                StartSetup(setupFilePath);
            }
            else
            {
                MessageBox.Show(Properties.Resources.UiMsgInstallFailed, GlobalParams.ProductName);
            }
        }

        private static bool DownloadUpdate(DownloadListInfo info, out string setupFilePath)
        {
            var ret = AutoDailyDevKit.CommonFunc.DownloadProc(info, AutoDailyDevKit.GlobalParams.TempPath, "", out setupFilePath);
            AutoDailyLogger.Log.Info($"DownloadProc() ret:{ret}");
            return ret == 0;
        }

        private static void StartSetup(string setupFilePath)
        {
            MessageBox.Show(Properties.Resources.UiMsgAttemptInstalling, GlobalParams.ProductName);
            Process.Start(setupFilePath);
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
            Tasks.Instance.Stop();
            Helper.ManagerHelper.Instance.Stop();
            View?.ExitApp();
        }
    }
}
