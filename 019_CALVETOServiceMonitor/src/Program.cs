using System;
using System.ServiceProcess;
using System.Configuration.Install;
using System.Linq;
using System.Reflection;
using System.Diagnostics;

namespace CALVETO.Service.Monitor
{
    /// <summary>
    /// サービス実行本体
    /// </summary>
    static class Program
    {
        /// <summary>
        /// プログラムのエントリポイント
        /// </summary>
        static void Main(string[] args)
        {
            var myService = new MyService();
            // Without arguments the process runs under the service control manager; /i and /u
            // perform a self-install or self-uninstall from the command line.
            if (args.Length == 0)
            {
                ServiceBase.Run(myService);
                return;
            }

            var eventLog = new EventLog("Application", ".", myService.ServiceName);
            // The switch is matched case-insensitively. Any other argument does nothing.
            switch (args[0].ToLower())
            {
                case "/i":
                    {
                        try
                        {
                            // The name comparison here is case-sensitive, so an existing service whose
                            // name differs only in case is not detected.
                            if (ServiceController.GetServices().Any(s => string.Compare(s.ServiceName, myService.ServiceName, false) == 0))
                            {
                                eventLog.WriteEntry($"Main {"既にインストールされています。"}");
                                break;
                            }

                            // The installer registers this executable by its own path, so the file
                            // must stay where it was installed.
                            ManagedInstallerClass.InstallHelper(new string[] { Assembly.GetExecutingAssembly().Location });
                            using (var sc = new ServiceController(myService.ServiceName))
                            {
                                if (sc.Status == ServiceControllerStatus.Stopped)
                                {
                                    // After installation the service is started at once instead of
                                    // waiting for the next boot.
                                    sc.Start();
                                }
                            }
                        }
                        catch (InvalidOperationException ex)
                        {
                            eventLog.WriteEntry($"Main {ex.Message}");
                        }
                        catch (Exception ex)
                        {
                            eventLog.WriteEntry($"Main {ex.Message}");
                        }
                        break;
                    }

                case "/u":
                    {
                        try
                        {
                            if (ServiceController.GetServices().Any(s => string.Compare(s.ServiceName, myService.ServiceName, false) == 0))
                            {
                                ManagedInstallerClass.InstallHelper(new string[] { @"/u", Assembly.GetExecutingAssembly().Location });
                            }
                            else
                            {
                                eventLog.WriteEntry($"Main {"インストールされていません。"}");
                            }
                        }
                        catch (Exception ex)
                        {
                            eventLog.WriteEntry($"Main {ex.Message}");
                        }
                        break;
                    }
            }
        }
    }
}
