/*
 * Reads the policy at startup and turns it into a process exit code. If the policy reads and c0110
 * is 2, a key dialog is shown; the code is 1 only when the user confirms with a key equal to
 * c0111, ignoring case. Otherwise the code is 0. When no check applies, the code is 1.
 */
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
            // Closing the dialog must not end the application before Shutdown(exitCode) is called
            // explicitly below.
            this.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            int exitCode = 0;

            adjson.PolicyInfo policy;
            bool isCheckOn = false;
            string licenseCode = "";

            
            if (TalviRia.CommonFunc.ReadPolicy(out policy))
            {
                isCheckOn = (policy.c0110 == 2);
                licenseCode = policy.c0111;
            }           

            if (isCheckOn == true)
            {
                MainWindow window = new MainWindow();

                // ShowDialog returns true only after the OK handler sets DialogResult. The
                // comparison ignores case, so "abc" matches "ABC".
                if (window.ShowDialog() == true && string.Compare(window.LicenseKey, licenseCode, true) == 0)
                {
                    exitCode = 1;
                }
            }
            else
            {
                exitCode = 1;
            }

            Shutdown(exitCode);
        }

        private bool CheckLicense(string licenseCode)
        {
            return true;
        }
    }
}
