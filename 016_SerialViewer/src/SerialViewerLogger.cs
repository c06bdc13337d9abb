using System.Reflection;

namespace SerialViewer
{
    /// <summary>
    /// Logger
    /// </summary>
    public static class SerialViewerLogger
    {
        /// <summary>
        /// log4net
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// ログフォルダ (App.config の ${LogFolder}) を設定して log4net を構成する
        /// </summary>
        static SerialViewerLogger()
        {
            System.Environment.SetEnvironmentVariable("LogFolder", AutoDailyDevKit.GlobalParams.LogFolderPath);
            log4net.Config.XmlConfigurator.Configure();
        }

        /// <summary>
        /// ロガーへアクセスするプロパティ
        /// </summary>
        public static log4net.ILog Log
        {
            // All callers share this one logger, named after SerialViewerLogger, so every entry is
            // logged under the same logger name.
            get { return log; }
        }
    }
}
