/*
 * Shows the license dialog modally at startup, then ends the process with exit code 1 or 0
 * depending on the entered key.
 */
using System;
using System.Windows;

namespace LicenseInput
{
	/// <summary>
	/// App.xaml の相互作用ロジック
	/// </summary>
	public partial class App : Application
	{
		private void Application_Startup(Object sender, StartupEventArgs e)
		{
			Livet.DispatcherHelper.UIDispatcher = this.Dispatcher;
			// Keeps the application running after the dialog closes, so the explicit Shutdown call
			// below decides when it ends and with which code.
			this.ShutdownMode = System.Windows.ShutdownMode.OnExplicitShutdown;
			int ret = 0;
			LicenseInput.Views.MainWindow window = new Views.MainWindow();
			bool? result = window.ShowDialog();
			// ret becomes 1 only when ShowDialog returned true and the view model's key equals the
			// fixed string, ignoring case; otherwise it stays 0.
			if (result != null && result == true)
				if (String.Compare(((LicenseInput.ViewModels.MainWindowViewModel)window.DataContext).LicenseKey, "hogehoge", true) == 0)
					ret = 1;

			this.Shutdown(ret);
		}
	}
}
