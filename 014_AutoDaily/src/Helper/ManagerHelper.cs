using ADMonitorImporter;
using ADMonitorPlugIn.SpecificInterface;
using AutoDaily.StorageManager;
using NorlaDor;

namespace AutoDaily.Helper
{
    /// <summary>
    /// 監視プラグインと保存管理の開始と停止
    /// </summary>
    public class ManagerHelper
    {
        public static ManagerHelper Instance { get; } = new ManagerHelper();

        /// <summary>
        /// MonitorImporter にプラグインが取り込む値を設定し、各監視に設定とパスを渡して監視と保存管理を開始し、
        /// 保存期間を過ぎたログを削除する
        /// </summary>
        public void Initialize()
        {
            var importer = MonitorImporter.Instance;
            importer.CooperateWithServer = GlobalSettings.CooperateWithServer;
            importer.Message = m => AutoDailyLogger.Log.Info(m);
            importer.TraceLog = m => TraceLogger.Log.Info(m);
            importer.PerformanceLog = m => PerformanceLogger.Log.Info(m);
            importer.PolicyInfo = () => GlobalSettings.PolicyInfo;

            importer.GetMonitor<IRunningState>()?.SetParameter(() => AutoDailyDevKit.CommonFunc.Host);
            importer.GetMonitor<IPowerOnOff>()?.SetParameter(() => GlobalSettings.User.LastPowerOnOffCheckedDateTime, checkedDateTime =>
            {
                GlobalSettings.User.LastPowerOnOffCheckedDateTime = checkedDateTime;
                CommonFunc.WriteUserSettings(GlobalSettings.User);
            });
            importer.GetMonitor<IPrivateInfo>()?.SetParameter(GlobalParams.PRIVATE_INFO_CHECK_INTERVAL, GlobalParams.PrivateInfosFilePath);
            importer.Start();
            importer.Delete();

            ((IManager)Singleton<AdminMessageStorageManager>.Instance).Start();
        }

        public void Stop()
        {
            MonitorImporter.Instance.Stop();
        }
    }
}
