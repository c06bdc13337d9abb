using System;
using System.Windows;

namespace UninstallChecker
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Keeps the app alive when the dialog closes, so Shutdown below alone sets the exit
            // code.
            this.ShutdownMode = ShutdownMode.OnExplicitShutdown;

            // Closing the dialog without OK gives null, so no key is compared.
            Shutdown(UninstallDecision.Decide(() =>
            {
                MainWindow window = new MainWindow();
                return window.ShowDialog() == true ? window.LicenseKey : null;
            }));
        }

        private bool CheckLicense(string licenseCode)
        {
            return true;
        }
    }

    /// <summary>
    /// The decision of Application_Startup, apart from App so that it runs without WPF.
    /// askKey shows the key window and returns the key entered, or null.
    /// </summary>
    public static class UninstallDecision
    {
        public static int Decide(Func<string> askKey)
        {
            int exitCode = 0;

            adjson.PolicyInfo policy;
            bool isCheckOn = false;
            string licenseCode = "";

            
            // When the policy cannot be read, the check stays off and uninstallation is allowed.
            if (TalviRia.CommonFunc.ReadPolicy(out policy))
            {
                isCheckOn = (policy.c0110 == 2);
                licenseCode = policy.c0111;
            }           

            if (isCheckOn == true)
            {
                string key = askKey();

                // The key match ignores case.
                if (key != null && string.Compare(key, licenseCode, true) == 0)
                {
                    exitCode = 1;
                }
            }
            else
            {
                exitCode = 1;
            }

            return exitCode;
        }
    }
}
