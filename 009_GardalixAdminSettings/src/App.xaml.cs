using System.Threading;
using System.Windows;
using Gardalix.AdminSettings;
using AutoDailyDevKit;


namespace Gardalix.AdminSettings
{
	// Application Settings for Windows
	public static class GlobalParams
	{
		// macro
		public static string DefaultPolicyFilePath
		{
			get
			{
				// Location is the assembly file path, so Parent gives its folder and policy.dat
				// sits next to the executable.
				var di = new System.IO.DirectoryInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);
				return di.Parent.FullName + "\\policy.dat";
			}
		}
	}

	// GUI固有(?)設定値
	// memo: AdminSettings は基本的に App は 一つだけ!!! (二つ以上になると管理ファイルのきりのよさが悪くなる)
	public static class GlobalSettings
	{
		// この値は絶対に設定ファイルに保存しない! (勝手な値で上書きしてしまい、OEM設定を上書きしてしまう…)
		public static OemType OemType 
		{ 
			get; 
			set; 
		}
	}

	/// <summary>
	/// App.xaml の相互作用ロジック
	/// </summary>
	public partial class App : Application
	{
		/// <summary>
		/// Named mutex shared across sessions of this user for single-instance detection; it is not
		/// acquired at construction.
		/// </summary>
		Mutex mutex = new Mutex(false, "{1970A620-060C-4C0C-A074-3F4F01D9141F}");

		private void Application_Startup(object sender, StartupEventArgs e)
		{
		Livet.DispatcherHelper.UIDispatcher = this.Dispatcher;

			AdminSettingsLogger.Log.Info(@"AdminSettings起動");

			// 多重起動防止
			if (!this.mutex.WaitOne(0, false))
			{
				// The mutex was not acquired here, so it is closed and nulled to keep OnExit from
				// calling ReleaseMutex on it, which would throw.
				this.mutex.Close();
				this.mutex = null;
				this.Shutdown();
				return;
			}

			/*
			 * ここで読み込んだ値は 
			 * 1. StandAlone版なら、何かに使用する「つもり」は、今のところありません(読んで捨てるだけ。)
			 * 2. STS版なら、家族扱い(親スレッド前提)なので、プロセス終了するほどの違法性はありません……
			 */
			GlobalSettings.OemType = AutoDailyDevKit.CommonFunc.ReadFromReg<AutoDailyDevKit.OemType>("OemType");
			// The RALRANOR and manager-cooperation checks exit after the mutex is taken; OnExit still
			// releases it.
			if (GlobalSettings.OemType == OemType.RALRANOR)
			{
				// GUI管理用……
				AdminSettingsLogger.Log.Info(@"STS版のため起動しない");
				this.Shutdown();
				return;
			}

			// 管理連携機能を検出したらGUIは無効化
			if (AutoDailyDevKit.CommonFunc.CooperateWithManager())
			{
				AdminSettingsLogger.Log.Info(@"スタンドアローン版でのみ起動可能");
				this.Shutdown();
				return;
			}

		}

		private void OnExit(object sender, ExitEventArgs e)
		{
			if (this.mutex != null)
			{
				// Reached only when WaitOne succeeded in startup, so this thread owns the mutex.
				this.mutex.ReleaseMutex();
				this.mutex.Close();
			}
			AdminSettingsLogger.Log.Info(@"AdminSettings終了");
		}
	}
}
