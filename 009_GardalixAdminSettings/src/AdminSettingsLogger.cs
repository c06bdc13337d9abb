/*
 * Exposes one shared log4net logger. The static constructor sets the LogFolder environment
 * variable before it configures log4net from the application config, so the `${LogFolder}`
 * references in that config resolve.
 */
namespace Gardalix.AdminSettings
{
	public static class AdminSettingsLogger
	{
		static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
		static AdminSettingsLogger()
		{
			// ログフォルダ (App.config の ${LogFolder}) を設定して log4net を構成する
			System.Environment.SetEnvironmentVariable("LogFolder", AutoDailyDevKit.GlobalParams.LogFolderPath);
			log4net.Config.XmlConfigurator.Configure();
		}
		public static log4net.ILog Log
		{
			get { return log; }
		}
	}
}
