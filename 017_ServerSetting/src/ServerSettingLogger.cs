/*
 * Static log4net wrapper. Before XmlConfigurator reads the configuration, its static constructor
 * sets the LogFolder environment variable, so a ${LogFolder} reference in App.config resolves to
 * AutoDailyDevKit's log folder. This runs on the first access to Log.
 */
using log4net;

namespace ServerSetting
{
    /// <summary>
    /// ログ出力クラス
    /// </summary>
    public static class ServerSettingLogger
    {
        #region log4net Log宣言
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(
            System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// ログフォルダ (App.config の ${LogFolder}) を設定して log4net を構成する
        /// </summary>
        static ServerSettingLogger()
        {
            // Must run before Configure so the variable is already defined when the configuration
            // is read.
            System.Environment.SetEnvironmentVariable("LogFolder", AutoDailyDevKit.GlobalParams.LogFolderPath);
            log4net.Config.XmlConfigurator.Configure();
        }
        #endregion

        #region プロパティ
        /// log4net Log
        public static log4net.ILog Log
        {
            get
            {
                return log;
            }
        }
        #endregion
    }
}
