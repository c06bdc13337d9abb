/*
 * Starts the WPF client as a single instance and either gets it ready to run or ends the process.
 * Application_Startup runs a long fixed sequence. It hooks exception, session, power and network
 * events, claims a named mutex and exits if certain setup or update processes are running or the
 * license DLL hash differs. It then logs system details, reads registry flags and runs the server,
 * Ex or local license path before loading policy and user settings. Steps whose failure matters
 * end through CloseMutexAndExit, while the rest only log. Static Wi-Fi fields are shared between
 * startup and OnNetworkAddressChanged under eventLock, and DeviceconfRestoring rebuilds a
 * device-control setting from backed-up logs while a current-user flag is unset.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Diagnostics;
using System.Threading;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Reflection;
using Microsoft.Win32;
using System.IO;
using System.ServiceProcess;
using System.Net.Sockets;
using System.Windows.Threading;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using Ionic.Zip;
using Ionic.Zlib;
using System.IO.Pipes;
using System.Security.AccessControl;
using System.Security.Principal;
using AutoDailyDevKit;
using TalviRia;
using AutoDaily.StorageManager;
using AutoDaily.Views;
using AutoDaily.ViewModels;
using MailSend;
using CommandsToAutoDailyServer;
using ADMonitorImporter;
using NorlaDor;
using AutoDailyStorage;
using System.Threading.Tasks;
using AutoDaily.Helper;
using System.Management;
using System.Security;
using System.Windows.Threading;
using System.Text;
using System.Net.NetworkInformation;

namespace AutoDaily
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Named mutex that keeps one instance per mutex name; it stays null until
        /// Application_Startup creates it, is acquired with WaitOne there, and is released by
        /// CloseMutex on exit or in CloseMutexAndExit.
        /// </summary>
        public System.Threading.Mutex CheckMutex { get; set; }
        /// <summary>
        /// Last Wi-Fi snapshot; GetConnectedWifiInfo hands back this same object when the SSID has
        /// not changed, which is how an unchanged network is recognised without parsing BSSID,
        /// authentication and channel again.
        /// </summary>
        public static WifiInfo previousWifi = null;
        /// <summary>
        /// Result of the most recent scan; null when netsh reported no SSID, the scan threw, or all
        /// attempts were used up.
        /// </summary>
        public static WifiInfo currentWifi = null;
        /// <summary>
        /// Set while SendWifiInfoProc is sending so an overlapping call returns at once; it is
        /// cleared at the end of that method even after an exception, because the reset sits
        /// outside the try.
        /// </summary>
        private static bool wifiSending = false;
        /// <summary>
        /// Set by GetConnectedWifiInfo when it returns previousWifi; OnNetworkAddressChanged reads
        /// it to skip a resend and then resets it to false for the next event.
        /// </summary>
        private static bool sameWifi = false;
        /// <summary>
        /// Serialises OnNetworkAddressChanged so currentWifi, previousWifi and sameWifi are read
        /// and written together for each event.
        /// </summary>
        private static readonly object eventLock = new object();

        /// <summary>
        /// Later steps read GlobalSettings filled by earlier ones, so the order matters:
        /// ReadFromRegistry must set CooperateWithServer and OemType before the license branch, and
        /// ReadPolicyAndUserSettings must set GlobalSettings.User before the WMI message, the
        /// period checks and the Ex boot-date check. Many steps end the process through
        /// CloseMutexAndExit instead of returning, so the method reaches its end only when every
        /// required check passed.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // The application shuts down when the window held in MainWindow closes; the startup
            // dialogs further down clear MainWindow before showing, so closing them does not end
            // the app.
            ShutdownMode = ShutdownMode.OnMainWindowClose;

            // Only logs the message and stack trace of an exception that escapes every handler; it
            // does not stop the runtime from terminating the process.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler((_sender, _e) =>
            {

                Exception ex = (Exception)_e.ExceptionObject;
                AutoDailyLogger.Log.Fatal($"UnhandledException:{ex.Message}");
                AutoDailyLogger.Log.Fatal($"StackTrace:{ex.StackTrace}");
            });

            // Network-change tracking is hooked only when the client works with the manager
            // server, because the handler's job is sending Wi-Fi details to that server.
            if (AutoDailyDevKit.CommonFunc.CooperateWithManager())
            {
                NetworkChange.NetworkAddressChanged += OnNetworkAddressChanged;
            }

            // Session changes are only logged, except unlock, which writes the setting-folder
            // entry into SharedSettings.ini again. The outer catch keeps any failure inside the
            // handler from propagating out of the SystemEvents callback.
            SystemEvents.SessionSwitch += new SessionSwitchEventHandler((_sender, _e) =>
            {
                try
                {
                    switch (_e.Reason)
                    {
                        case SessionSwitchReason.SessionLock:
                            AutoDailyLogger.Log.Info($"Session locked");
                            break;

                        case SessionSwitchReason.SessionUnlock:
                            AutoDailyLogger.Log.Info($"Session unlocked");
                            try
                            {
                                // Records this user's setting folder path under
                                // SYSTEM/LocalAppdata in the shared INI file in the data
                                // directory; the same write is done once more during startup
                                // below.
                                string path = FltSettingFileIO.DATA_DIR + @"\SharedSettings.ini";
                                CommonFunc.SetProfileValue("SYSTEM", "LocalAppdata", GlobalParams.SettingFolderPath, path);
                            }
                            catch (Exception _ex)
                            {
                                AutoDailyLogger.Log.Fatal($"SharedSettings.ini Exception:{_ex.Message}");
                                AutoDailyLogger.Log.Fatal($"SharedSettings.ini StackTrace:{_ex.StackTrace}");
                            }
                            break;

                        case SessionSwitchReason.SessionLogon:
                            AutoDailyLogger.Log.Info($"Session logon");
                            break;

                        case SessionSwitchReason.SessionLogoff:
                            AutoDailyLogger.Log.Info($"Session logoff");
                            break;

                    }
                }
                catch (Exception ex)
                {
                    AutoDailyLogger.Log.Error($"SessionSwithcing Exception:{ex.Message}");
                    AutoDailyLogger.Log.Error($"SessionSwithing StackTrace:{ex.StackTrace}");
                }

            });

            // At logoff or shutdown the main window's view model is asked to exit so the app
            // closes through its own exit path; before any main window exists only the reason is
            // logged.
            SystemEvents.SessionEnding += new SessionEndingEventHandler((_sender, _e) =>
            {
                try
                {
                    switch (_e.Reason)
                    {
                        case SessionEndReasons.Logoff:
                            AutoDailyLogger.Log.Info($"SessionEndReasons: Logoff");
                            break;

                        case SessionEndReasons.SystemShutdown:
                            AutoDailyLogger.Log.Info($"SessionEndReasons: SystemShutdown");
                            break;

                    }
                    if (Current.MainWindow != null)
                    {
                        // The cast assumes the main window's DataContext is a MainWindowVM; any
                        // other type throws and is logged by the catch below.
                        MainWindowVM vm = (MainWindowVM)Current.MainWindow.DataContext;
                        if (vm != null)
                        {
                            vm.ExitApp();
                        }
                    }
                }
                catch (Exception ex)
                {
                    AutoDailyLogger.Log.Error($"SessionEnding Exception:{ex.Message}");
                    AutoDailyLogger.Log.Error($"SessionEnding StackTrace:{ex.StackTrace}");
                }

            });

            // Power changes are only logged; on resume the first IP address reported by GetInfoApi
            // is logged as well.
            SystemEvents.PowerModeChanged += new PowerModeChangedEventHandler((_sender, _e) =>
            {
                try
                {
                    switch (_e.Mode)
                    {
                        case PowerModes.Suspend:
                            AutoDailyLogger.Log.Info($"PowerModes: Suspend");
                            break;

                        case PowerModes.Resume:
                            AutoDailyLogger.Log.Info($"PowerModes: Resume");
                            AutoDailyLogger.Log.Info($"Client IP: {GetInfoApi.GetFirstIPAddress()}");
                            break;

                        case PowerModes.StatusChange:
                            AutoDailyLogger.Log.Info($"PowerModes: StatusChange");
                            break;

                    }
                }
                catch (Exception ex)
                {
                    AutoDailyLogger.Log.Error($"PowerModeChanged Exception:{ex.Message}");
                    AutoDailyLogger.Log.Error($"PowerModeChanged StackTrace:{ex.StackTrace}");
                }

            });

            //管理者権限あるか確認 monitorappのexe噛んでるとログ出せないので追加
            if (CommonFunc.IsAdministrator())
            {
                AutoDailyLogger.Log.Info("管理者権限で起動");
            }

            // Same SharedSettings.ini write as the unlock handler, done once at startup; a failure
            // is logged as fatal but startup continues.
            try
            {
                string path = FltSettingFileIO.DATA_DIR + @"\SharedSettings.ini";
                CommonFunc.SetProfileValue("SYSTEM", "LocalAppdata", GlobalParams.SettingFolderPath, path);
            }
            catch (Exception ex)
            {
                AutoDailyLogger.Log.Fatal($"SharedSettings.ini Exception:{ex.Message}");
                AutoDailyLogger.Log.Fatal($"SharedSettings.ini StackTrace:{ex.StackTrace}");
            }

            // Starts as "empty", but GetParentProcessName sets its out value to an empty string
            // first, so after a failed lookup it is "" rather than "empty"; either way it does not
            // equal the service name in the mutex check.
            string parentProcessName = "empty";
            try
            {
                // The return value is ignored; only the name is used, both for the log and for
                // deciding whether a second instance should ask the first to show itself.
                GetParentProcessName(out parentProcessName);
                AutoDailyLogger.Log.Info($"parentProcessName:{parentProcessName}");

                //引数表示
                if (Environment.GetCommandLineArgs().Length >= 2)
                {
                    // Only the first argument is logged; the mutex check below separately treats
                    // any launch with arguments as a silent second instance.
                    AutoDailyLogger.Log.Info($"arg:{Environment.GetCommandLineArgs()[1]}");
                }
            }
            catch (Exception ex)
            {
                AutoDailyLogger.Log.Error($"parentProcessName Exception:{ex.Message}");
                AutoDailyLogger.Log.Error($"parentProcessName StackTrace:{ex.StackTrace}");
            }

            // ミューテックスを作成し、習得を試みる
            try
            {
                // 本アプリ用のMutexを取得
                if (!GlobalParams.DevelopMode)
                {
                    // The name differs in development mode, so a development run and a normal run
                    // each hold their own mutex and can run side by side. The mutex is created
                    // unowned and ownership is requested by WaitOne below.
                    CheckMutex = new Mutex(false, "{FFDFDD68-7D41-49E4-A92D-B4AB1A175E74}");
                }
                else
                {
                    CheckMutex = new Mutex(false, "{FFDFDD68-7D41-49E4-A92D-B4AB1A175E74}-Develop");
                }
            }
            catch (ApplicationException ex)
            {
                // Only ApplicationException is caught here; the process then exits without any
                // mutex to release.
                AutoDailyLogger.Log.Fatal($"new Mutex Exception:{ex.Message}");
                AutoDailyLogger.Log.Fatal($"new Mutex StackTrace:{ex.StackTrace}");
                // Mutex初期化失敗
                //習得に失敗した場合は、処理を終了
                Environment.Exit(0);
            }

            // WaitOne with TimeSpan.Zero tries to take ownership without waiting; false means
            // another instance already holds the mutex.
            try
            {
                // ミューテックスの所有権要求
                if (!CheckMutex.WaitOne(TimeSpan.Zero, false))
                {
                    // A second instance started with no arguments and not by the service asks the
                    // running one to show itself; launches with arguments or from the service exit
                    // silently. Example: a user starts the app again by hand while it runs, the
                    // argument count is 1 and the parent is not the service, so ShowPreviousApp is
                    // called.
                    if (Environment.GetCommandLineArgs().Length == 1 && string.Compare(parentProcessName, "CALVETO.Service", true) != 0)
                    {
                        ShowPreviousApp();
                    }
                    // Only Close, not ReleaseMutex, because this instance never gained ownership.
                    if (CheckMutex != null)
                    {
                        CheckMutex.Close();
                    }

                    //追加2015/06/18
                    Environment.Exit(0);
                }
            }
            catch (Exception ex)
            {
                AutoDailyLogger.Log.Fatal($"CheckMutex Exception:{ex.Message}");
                AutoDailyLogger.Log.Fatal($"CheckMutex StackTrace:{ex.StackTrace}");
                Environment.Exit(0);
            }

            // Check Upgrade
            try
            {
                // Startup is abandoned if any of these process names is running. The two setup
                // names always cause an exit; an update process causes an exit only when its file
                // description matches the pattern below, and one whose description does not match
                // is logged and ignored.
                String[] exe = { "update", "setup_SrvCli", "setup_SA" };

                foreach (string ProcName in exe)
                {

                    Process[] processes = Process.GetProcessesByName(ProcName);
                    if (processes.Length != 0)
                    {
                        if (ProcName == "update")
                        {
                            foreach (Process process in processes)
                            {
                                // The description is read from the running process's executable
                                // file; a null description becomes an empty string so the regex
                                // test simply fails instead of throwing.
                                var fileVersion = FileVersionInfo.GetVersionInfo(CommonFunc.GetExecutablePath(process));
                                string description = fileVersion.FileDescription ?? String.Empty;
                                Regex pattern = new Regex(@"PasoLog", RegexOptions.IgnoreCase);
                                if (pattern.IsMatch(description))
                                {
                                    AutoDailyLogger.Log.Info($"{ProcName} exists. FileDescription:{description}");
                                    CloseMutexAndExit();
                                }
                                else
                                {
                                    AutoDailyLogger.Log.Info($"{ProcName} exists. but it's not Work Smart product, so skip. FileDescription:{description}");
                                }
                            }
                        }
                        else
                        {
                            AutoDailyLogger.Log.Info($"{ProcName} exists");
                            CloseMutexAndExit();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AutoDailyLogger.Log.Fatal($"Check Update Exception:{ex.Message}");
                AutoDailyLogger.Log.Fatal($"Check Update StackTrace:{ex.StackTrace}");
                // Any exception while inspecting processes also ends startup rather than letting
                // it continue.
                CloseMutexAndExit();
            }


            // Check License.dll
            try
            {
                // Outside development mode the license DLL's hash must equal the stored constant;
                // a mismatch or an exception while hashing ends the process.
                if (!GlobalParams.DevelopMode && GlobalParams.LICENSE_DLL_HASH != Utility.CreateHash(GlobalParams.LicenseDllPath, FileShare.ReadWrite))
                {
                    AutoDailyLogger.Log.Info($"Invalid License.dll");
                    CloseMutexAndExit();
                }
            }
            catch (Exception ex)
            {
                AutoDailyLogger.Log.Fatal($"Check License Exception:{ex.Message}");
                AutoDailyLogger.Log.Fatal($"Check License StackTrace:{ex.StackTrace}");
                CloseMutexAndExit();
            }
            // Recorded now but acted on only after settings are loaded, because the message shown
            // for a stopped WMI depends on the user's HideTaskTrayIcon setting.
            var isRunningWMI = false;
            // Check WMI
            try
            {
                // Finds the Winmgmt service ignoring case; if it is absent or in any state other
                // than Running the flag stays false, while an exception from listing services ends
                // startup at once.
                var service = ServiceController.GetServices().FirstOrDefault(i => string.Compare(i.ServiceName, "Winmgmt", true) == 0);
                if (service != null && service.Status == ServiceControllerStatus.Running)
                {
                    isRunningWMI = true;
                }
            }
            catch (Exception ex)
            {
                AutoDailyLogger.Log.Fatal($"Check WMI Exception:{ex.Message}");
                AutoDailyLogger.Log.Fatal($"Check WMI StackTrace:{ex.StackTrace}");
                CloseMutexAndExit();
            }

            // Infomation
            try
            {
                // Diagnostic lines only; if any of them throws, the remaining ones are skipped and
                // startup continues.
                FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);
                AutoDailyLogger.Log.Info($"version:{fvi.FileVersion}");
                AutoDailyLogger.Log.Info($"OS:{GetInfoApi.GetOSCaption()} {Environment.OSVersion.ServicePack}");
                AutoDailyLogger.Log.Info($"Is64BitOperatingSystem:{Environment.Is64BitOperatingSystem}");
                AutoDailyLogger.Log.Info($"CPU num:{Environment.ProcessorCount}");
                AutoDailyLogger.Log.Info($"PhysicalMemory:{GetInfoApi.GetPhysicalMemory()}");
                AutoDailyLogger.Log.Info($"MachineName:{Environment.MachineName}");
                AutoDailyLogger.Log.Info($"UserName:{Environment.UserName} AccountName:{CommonFunc.GetAccountName()}");
                AutoDailyLogger.Log.Info($"UserDomain:{CommonFunc.GetUserDomain()}");
                if (GlobalParams.DevelopMode)
                {
                    AutoDailyLogger.Log.Debug($"DevelopMode:On");
                }
            }
            catch (Exception ex)
            {
                AutoDailyLogger.Log.Error($"Information Exception:{ex.Message}");
                AutoDailyLogger.Log.Error($"Information StackTrace:{ex.StackTrace}");
            }
            AutoDailyLogger.Log.Info("-----------------------");

            try
            {
                // Each drive is logged; fixed drives also report whether they sit on a USB bus,
                // and drives that are not ready log only their name, because their format and
                // label cannot be read then.
                var drives = DriveInfo.GetDrives();
                foreach (DriveInfo drive in drives)
                {
                    if (drive.IsReady)
                    {
                        if (drive.DriveType == DriveType.Fixed)
                        {
                            bool busTypeIsUsb = UsbUtility.BusTypeIsUsb(drive.Name[0]);
                            AutoDailyLogger.Log.Info($"{drive.Name}\t{drive.DriveFormat}\t{drive.DriveType}\t{drive.VolumeLabel}\tbusTypeIsUsb:{busTypeIsUsb}");
                        }
                        else
                        {
                            AutoDailyLogger.Log.Info($"{drive.Name}\t{drive.DriveFormat}\t{drive.DriveType}\t{drive.VolumeLabel}");
                        }
                    }
                    else
                    {
                        AutoDailyLogger.Log.Info($"{drive.Name}");
                    }
                }
            }
            catch (Exception ex)
            {
                AutoDailyLogger.Log.Error($"Drive Information Exception:{ex.Message}");
                AutoDailyLogger.Log.Error($"Drive Information StackTrace:{ex.StackTrace}");
            }
            AutoDailyLogger.Log.Info("-----------------------");

            // Create shortcut
            try
            {
                CreateShortcut();
            }
            catch (Exception ex)
            {
                AutoDailyLogger.Log.Error($"Create Shortcut Exception:{ex.Message}");
                AutoDailyLogger.Log.Error($"Create Shortcut StackTrace:{ex.StackTrace}");
            }

            // Delete monitorApp.dat
            try
            {
                // File.Delete does not throw when the file is absent, so only real failures such
                // as a locked file reach the log; new control data is written later by
                // MakeExecCtrlDat and MakePrintCtrlDat.
                File.Delete(GlobalParams.MonitorAppPath);
            }
            catch (Exception ex)
            {
                AutoDailyLogger.Log.Error($"Delete monitorApp.dat Exception:{ex.Message}");
                AutoDailyLogger.Log.Error($"Delete monitorApp.dat StackTrace:{ex.StackTrace}");
            }

            try
            {
                // For each version subkey named as two digits followed by ".0" (16.0 matches, 9.0
                // and 16.1 do not), ForceSetCopyCount is set to 1 under that version's options key
                // when that key exists.
                using (RegistryKey officeKey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Office", false))
                {
                    if (officeKey != null)
                    {
                        foreach (string versionSubKey in officeKey.GetSubKeyNames())
                        {
                            if (Regex.IsMatch(versionSubKey, @"^[0-9]{2}\.0$"))
                            {
                                // Each version has its own try, so one key that cannot be opened
                                // for writing does not stop the remaining versions.
                                try
                                {
                                    using (RegistryKey optionsKey = Registry.CurrentUser.OpenSubKey($@"Software\Microsoft\Office\{versionSubKey}\Word\Options", true))
                                    {
                                        if (optionsKey != null)
                                        {
                                            optionsKey.SetValue("ForceSetCopyCount", 1);
                                        }
                                    }
                                }
                                catch (Exception _ex)
                                {
                                    AutoDailyLogger.Log.Error($"Registry.CurrentUser.OpenSubKey/SetValue error", _ex);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AutoDailyLogger.Log.Error(ex.Message);
            }

            try
            {
                // Must run before the OEM exit check and the cooperation and license branches
                // below, which all read the GlobalSettings flags it fills.
                ReadFromRegistry();
            }
            catch (Exception ex)
            {
                AutoDailyLogger.Log.Error(ex.Message);
            }

            try
            {
                // Logs every value name and value under the machine-wide product key for
                // diagnosis; failures are logged and startup continues.
                using (RegistryKey rootKey = Registry.LocalMachine.OpenSubKey(GlobalParams.REG_PATH, false))
                {
                    foreach (string valueKey in rootKey.GetValueNames())
                    {
                        string Value = rootKey.GetValue(valueKey).ToString();
                        AutoDailyLogger.Log.Info($"[Name]:{valueKey} [Value]:{Value}");
                    }
                }
            }
            catch (Exception ex)
            {
                AutoDailyLogger.Log.Error(ex.Message);
            }
            try
            {
                // For one OEM type, startup stops when CommonFunc.CheckIfExitPasoLog reports true.
                if (GlobalSettings.OemType == OemType.SysaVel && CommonFunc.CheckIfExitPasoLog())
                {
                    CloseMutexAndExit();
                }
            }
            catch (Exception ex)
            {
                AutoDailyLogger.Log.Error(ex.Message);
            }
            // These three are filled only by the Ex branch below; in server mode or plain mode
            // they stay false, 0 and empty, so the boot-date check later is skipped and both Ex
            // flags end up false.
            bool canUseFunction = false;
            int errorType = 0;
            string errorInfo = "";
            try
            {
                // Exactly one branch runs. Server mode never performs the local license check, and
                // the GALVOZA and SysaVel OEM types skip it too.
                if (GlobalSettings.CooperateWithServer)
                {
                    // The Wi-Fi storage manager is started before the first send, because
                    // SendWifiInfoProc reads unsent records from it and updates it afterwards.
                    Singleton<WifiInfoStorageManager>.Instance.Start();
                    // This first scan and send run synchronously on the startup thread;
                    // GetConnectedWifiInfo alone takes at least one second, and up to about five
                    // when it retries, since it sleeps a second before each netsh run.
                    currentWifi = GetConnectedWifiInfo();
                    if (currentWifi != null)
                    {
                        SendWifiInfoProc(currentWifi);
                    }
                    // Sets the baseline, so a later network change that still shows the same SSID
                    // gets this object back and is not sent again.
                    previousWifi = currentWifi;

                    // CooperateWithServer が立っているなら GlobalParams.ServerUrl, GlobalParams.ClientKey があるかチェック
                    // 無いなら MainValue:Server で設定画面起動
                    CooperateWithServerProcess();

                    // License.dllのチェックは行わない
                }
                else if (GlobalSettings.CooperateWithEx)
                {
                    // Asks the Ex component whether its functionality can be used; only when it
                    // cannot does the local license loop run.
                    CommonFunc.CheckExAntimalware(out canUseFunction, out errorType, out errorInfo);
                    if (!canUseFunction)
                    {
                        CheckLicense();
                    }
                }
                else if (GlobalSettings.OemType != OemType.GALVOZA && GlobalSettings.OemType != OemType.SysaVel)
                {
                    // 現状、JBCCとSysaVelはライセンスを見ない
                    // センドだけOK
                    CheckLicense();
                }
            }
            catch (Exception ex)
            {
                AutoDailyLogger.Log.Error($"OEM License Check Exception:{ex.Message}");
                AutoDailyLogger.Log.Error($"OEM License Check StackTrace:{ex.StackTrace}");
            }

            try
            {
                // The logger's Info method is passed as the message callback; a failure to
                // initialise ends startup.
                Singleton<UserStorageManager>.Instance.Initialize(AutoDailyLogger.Log.Info);
            }
            catch (Exception ex)
            {
                AutoDailyLogger.Log.Fatal($"StorageManager initialize Exception:{ex.Message}");
                AutoDailyLogger.Log.Fatal($"StorageManager initialize StackTrace:{ex.StackTrace}");
                CloseMutexAndExit();
            }
            try
            {
                // False means neither the stored nor the default policy could be read, user
                // settings came back null, or the OAuth client file was unusable; each of these
                // ends startup.
                if (!ReadPolicyAndUserSettings())
                {
                    CloseMutexAndExit();
                }
            }
            catch (Exception ex)
            {
                AutoDailyLogger.Log.Fatal($"ReadPolicyAndUserSettings Exception:{ex.Message}");
                AutoDailyLogger.Log.Fatal($"ReadPolicyAndUserSettings StackTrace:{ex.StackTrace}");
                CloseMutexAndExit();
            }
            try
            {
                // Device-configuration restoring runs only in stand-alone mode, never when
                // cooperating with the server.
                if (!GlobalSettings.CooperateWithServer)
                {
                    DeviceconfRestoring();
                }
            }
            catch (Exception ex)
            {
                AutoDailyLogger.Log.Error($"DeviceconfRestoring Exception:{ex.Message}");
                AutoDailyLogger.Log.Error($"DeviceconfRestoring StackTrace:{ex.StackTrace}");
            }
            // Acts on the WMI check from earlier now that GlobalSettings.User exists; the message
            // box is skipped when the tray icon is hidden, but the process exits either way.
            if (!isRunningWMI)
            {
                AutoDailyLogger.Log.Fatal("WMI not running");
                if (!GlobalSettings.User.HideTaskTrayIcon)
                {
                    MessageBox.Show(AutoDaily.Properties.Resources.UiMsgNotLaunchedWMI, GlobalParams.ProductName);
                }
                CloseMutexAndExit();
            }

            // Cooperate With Server OR Not
            try
            {
                // In server mode an expired demo period is handled before an expired license, and
                // only one of them is handled per start. Each handler loops until the server call
                // reports recovery, so startup waits here until then.
                if (GlobalSettings.CooperateWithServer)
                {
                    if (GlobalSettings.User.DemoPeriodExpired)
                    {
                        OnDemoPeriodExpired();
                    }
                    else if (GlobalSettings.User.LicensePeriodExpired)
                    {
                        OnLicensePeriodExpired();
                    }
                }
                else
                {
                    // フラグクリア処理見直し
                    GlobalSettings.PolicyInfo.s0178 = GlobalSettings.User.AllClipboardOff ? (byte)1 : (byte)0;
                    // In stand-alone mode policy value s0178 follows the user's AllClipboardOff
                    // flag, 1 when true and 0 when false, and both values are logged side by side.
                    AutoDailyLogger.Log.Info($"[s0178]:{GlobalSettings.PolicyInfo.s0178} [allclipboardoff]:{GlobalSettings.User.AllClipboardOff}");
                }
            }
            catch (Exception ex)
            {
                AutoDailyLogger.Log.Fatal($"Check Period Exception:{ex.Message}");
                AutoDailyLogger.Log.Fatal($"Check Period StackTrace:{ex.StackTrace}");
                CloseMutexAndExit();
            }

            // Log UserSettings
            try
            {
                // Only logs the loaded user settings; a failure here does not stop startup.
                CommonFunc.LogUserSettings(GlobalSettings.User);
            }
            catch (Exception ex)
            {
                AutoDailyLogger.Log.Error($"LogUserSettings Exception:{ex.Message}");
                AutoDailyLogger.Log.Error($"LogUserSettings StackTrace:{ex.StackTrace}");
            }


            // ExAntimalwareFunctionality ブートコードチェック
            try
            {

                // Runs only when Ex functionality is usable. With no error the boot time is reset
                // to now and both suppression flags cleared. With an error, time since
                // LastBootDateTime decides: past 28 days the four-week dialog shows unless
                // suppressed and the process always exits; past 21 days the three-week dialog
                // shows unless suppressed and startup continues. Example: last boot 25 days ago
                // with an error gives the three-week dialog. While the error persists
                // LastBootDateTime is not moved forward, so the window keeps growing from the
                // first recorded boot.
                if (canUseFunction)
                {
                    if (errorType != 0)
                    {
                        DateTime lastBootDateTime = GlobalSettings.User.LastBootDateTime;
                        // default(DateTime) means no boot has been recorded yet; the current time
                        // then becomes the start of the 21- and 28-day windows.
                        if (lastBootDateTime == default(DateTime))
                        {
                            // 初回起動
                            GlobalSettings.User.LastBootDateTime = DateTime.Now;
                            GlobalSettings.User.NoShowExAntimalwareOverFourWeeksDialogBoxAnymore = false;
                            GlobalSettings.User.NoShowExAntimalwareOverThreeWeeksDialogBoxAnymore = false;
                        }
                        else
                        {
                            // The comparison is strict, so a boot exactly 28 days ago to the tick
                            // is not over yet, while one a minute more is.
                            if (DateTime.Now > lastBootDateTime.AddDays(28))
                            {
                                // 前回のアプリ起動から28日以上経過していたら、ダイアログ表示して強制終了する
                                if (!GlobalSettings.User.NoShowExAntimalwareOverFourWeeksDialogBoxAnymore)
                                {
                                    // 警告ダイアログを表示
                                    var win = new MessageBoxCheck();
                                    win.Title = GlobalParams.ProductName;

                                    MessageBoxCheckVM vm = (MessageBoxCheckVM)win.DataContext;
                                    // The message includes the error info, the numeric error type
                                    // and its DefErr name; for a value that is not a defined
                                    // DefErr member, ToString gives the number itself.
                                    vm.Message = string.Format(AutoDaily.Properties.Resources.UiMsgFourWeeksOver, errorInfo, errorType, ((ExAntimalwareUtil.DefErr)errorType).ToString());

                                    // メインウィンドウを設定しないとセンターに表示してくれない
                                    System.Windows.Application.Current.MainWindow = null;
                                    // ShowDialog returns true only when the dialog set
                                    // DialogResult to true; only then is the checkbox choice kept.
                                    bool? ret = win.ShowDialog();

                                    if (ret == true)
                                    {
                                        GlobalSettings.User.NoShowExAntimalwareOverFourWeeksDialogBoxAnymore = vm.NoShowAnymore;
                                        // Written here because the process exits right after, so
                                        // the WriteUserSettings call after this branch would never
                                        // be reached.
                                        CommonFunc.WriteUserSettings(GlobalSettings.User);
                                    }
                                }

                                // 起動回数が28日以上ならExitApp
                                CloseMutexAndExit();
                            }
                            else if (DateTime.Now > lastBootDateTime.AddDays(21) && !GlobalSettings.User.NoShowExAntimalwareOverThreeWeeksDialogBoxAnymore)
                            {
                                // 前回のアプリ起動から21日以上経過していたら、ダイアログ表示する

                                var win = new MessageBoxCheck();
                                win.Title = GlobalParams.ProductName;

                                MessageBoxCheckVM vm = (MessageBoxCheckVM)win.DataContext;
                                vm.Message = string.Format(AutoDaily.Properties.Resources.UiMsgThreeWeeksOver, errorInfo, errorType, ((ExAntimalwareUtil.DefErr)errorType).ToString());

                                // メインウィンドウを設定しないとセンターに表示してくれない
                                System.Windows.Application.Current.MainWindow = null;
                                bool? ret = win.ShowDialog();

                                if (ret == true)
                                {
                                    GlobalSettings.User.NoShowExAntimalwareOverThreeWeeksDialogBoxAnymore = vm.NoShowAnymore;
                                }
                            }
                        }
                    }
                    else
                    {
                        // 問題がないときはメッセージ表示フラグを初期化する
                        GlobalSettings.User.LastBootDateTime = DateTime.Now;
                        GlobalSettings.User.NoShowExAntimalwareOverFourWeeksDialogBoxAnymore = false;
                        GlobalSettings.User.NoShowExAntimalwareOverThreeWeeksDialogBoxAnymore = false;
                    }

                    // Saves whichever boot date and suppression flags the branches above changed.
                    CommonFunc.WriteUserSettings(GlobalSettings.User);
                }

                // Published for the rest of the app; ExAntimalwareErrorDetected is true for any
                // nonzero errorType, whatever canUseFunction is.
                GlobalSettings.EnableExAntimalwareFunctionality = canUseFunction;
                GlobalSettings.ExAntimalwareErrorDetected = (errorType != 0);
            }
            catch (Exception ex)
            {
                AutoDailyLogger.Log.Error($"Check Ex Exception:{ex.Message}");
                AutoDailyLogger.Log.Error($"Check Ex StackTrace:{ex.StackTrace}");
                // On any exception in this block both flags fall back to false, as if the Ex
                // component were absent.
                GlobalSettings.EnableExAntimalwareFunctionality = false;
                GlobalSettings.ExAntimalwareErrorDetected = false;
            }

            // monitorApp.dat
            try
            {
                // Both calls share one try, so if the first throws the second is skipped and only
                // the exception is logged.
                CommonFunc.MakeExecCtrlDat();
                CommonFunc.MakePrintCtrlDat();
            }
            catch (Exception ex)
            {
                AutoDailyLogger.Log.Error($"Make Ctrl Exception:{ex.Message}");
                AutoDailyLogger.Log.Error($"Make Ctrl StackTrace:{ex.StackTrace}");
            }

            // Initialize ManagerHelper
            try
            {
                // A failure here is logged at Info level only and startup continues.
                ManagerHelper.Instance.Initialize();
            }
            catch (Exception ex)
            {
                AutoDailyLogger.Log.Info(ex.Message);
            }

            try
            {
                // The report storage manager gets the printer log reader and the logger callback,
                // is published in Application.Properties under "StorageManager" for other parts of
                // the app, and is then used to delete old report data. Any failure here ends
                // startup.
                AutoDailyStorage.StorageManager storageManager = new AutoDailyStorage.StorageManager(GlobalParams.SettingFolderPath);
                storageManager.PrinterLogReader = new AutoDaily.LogReaderWriter.PrinterLogReader();
                storageManager.Message = (m) => { AutoDailyLogger.Log.Info(m); };
                Current.Properties["StorageManager"] = storageManager;
                CommonFunc.DeleteOldReportData(storageManager);
            }
            catch (Exception ex)
            {
                AutoDailyLogger.Log.Fatal($"StorageManager setup Exception:{ex.Message}");
                AutoDailyLogger.Log.Fatal($"StorageManager setup StackTrace:{ex.StackTrace}");
                CloseMutexAndExit();
            }

            // Hands Livet's DispatcherHelper the UI dispatcher so Livet-based view models can
            // marshal work onto the UI thread.
            Livet.DispatcherHelper.UIDispatcher = this.Dispatcher;

        }

        /// <summary>
        /// Blocks until the server reports the demo period is no longer expired. Each pass parses
        /// policy s0103 as the license date, calls UpdatingPort, and on recovery clears the flag,
        /// saves user settings and returns. Otherwise it queues a message box on the dispatcher,
        /// logs, and sleeps 1,800,000 ms, which is 30 minutes, before asking again.
        /// </summary>
        private void OnDemoPeriodExpired()
        {
            AutoDailyLogger.Log.Info($"DemoPeriodExpired: True");
            int ret;
            while (true)
            {
                DateTime licenseDateTime = new DateTime();
                string strLicenseDateTime = GlobalSettings.PolicyInfo.s0103;
                if (GlobalSettings.PolicyInfo != null && !string.IsNullOrWhiteSpace(strLicenseDateTime))
                {
                    // Parsed with DATE_TIME_FORMAT2 in the en-US culture; when s0103 is empty or
                    // does not parse, licenseDateTime stays at its default value and that is what
                    // UpdatingPort receives.
                    DateTime.TryParseExact(strLicenseDateTime, GlobalParams.DATE_TIME_FORMAT2,
                            new System.Globalization.CultureInfo("en-US"),
                            System.Globalization.DateTimeStyles.None,
                            out licenseDateTime);
                }
                string outstr;
                ret = CommandsToAutoDailyServer.Commands.UpdatingPort(
                    AutoDailyDevKit.CommonFunc.GetClientConnectionUrl(),
                    AutoDailyDevKit.CommonFunc.AccountId,
                    AutoDailyDevKit.CommonFunc.GetClientKey(),
                    AutoDailyDevKit.CommonFunc.IsCloud, licenseDateTime, () => false, out outstr);
                AutoDailyLogger.Log.Info($"UpdatingPort() ret:{ret}");

                // 復旧できた場合
                if (ret >= 0 && ret != 7)
                {
                    // Any non-negative result other than 7 counts as recovered; for example 0
                    // returns here, while 7 or -1 shows the message and waits for the next pass.
                    // The message text from the settings writer is not used.
                    GlobalSettings.User.DemoPeriodExpired = false;
                    string message;
                    TalviRia.CommonFunc.WriteUserSettings(GlobalSettings.User, out message);
                    return;
                }
                {
                    // SHMessageBoxCheck shows a box with a "don't show again" option whose choice
                    // is stored under the GUID string given last, so once the user opts out the
                    // box no longer appears.
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Win32NativeApi.SHMessageBoxCheck(IntPtr.Zero, AutoDaily.Properties.Resources.UiMsgDemoPeriodExpired, GlobalParams.ProductName, 0, 100, "{789B166E-9933-4E43-855F-AA0072A709D6}");
                    }));
                }
                AutoDailyLogger.Log.Info(AutoDaily.Properties.Resources.UiMsgDemoPeriodExpired);
                Thread.Sleep(1800000);
            }

        }

        /// <summary>
        /// Same loop as OnDemoPeriodExpired, but recovery is any non-negative result other than 8,
        /// the flag cleared is LicensePeriodExpired, and the queued message box is skipped when the
        /// tray icon is hidden.
        /// </summary>
        private void OnLicensePeriodExpired()
        {
            AutoDailyLogger.Log.Info($"LicensePeriodExpired: True");

            int ret;
            while (true)
            {
                DateTime licenseDateTime = new DateTime();
                string strLicenseDateTime = GlobalSettings.PolicyInfo.s0103;
                if (GlobalSettings.PolicyInfo != null && !string.IsNullOrWhiteSpace(strLicenseDateTime))
                {
                    DateTime.TryParseExact(strLicenseDateTime, GlobalParams.DATE_TIME_FORMAT2,
                            new System.Globalization.CultureInfo("en-US"),
                            System.Globalization.DateTimeStyles.None,
                            out licenseDateTime);
                }
                string outstr;
                ret = CommandsToAutoDailyServer.Commands.UpdatingPort(
                    AutoDailyDevKit.CommonFunc.GetClientConnectionUrl(),
                    AutoDailyDevKit.CommonFunc.AccountId,
                    AutoDailyDevKit.CommonFunc.GetClientKey(),
                    AutoDailyDevKit.CommonFunc.IsCloud, licenseDateTime, () => false, out outstr);
                AutoDailyLogger.Log.Info($"UpdatingPort() ret:{ret}");



                // 復旧できた場合
                if (ret >= 0 && ret != 8)
                {
                    // For example a result of 0 returns here, while 8 or a negative result repeats
                    // the message and waits another 30 minutes.
                    GlobalSettings.User.LicensePeriodExpired = false;
                    string message;
                    TalviRia.CommonFunc.WriteUserSettings(GlobalSettings.User, out message);
                    return;
                }
                {
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // Read when the queued action runs on the dispatcher, so the setting at
                        // that moment decides whether the box is shown.
                        if (!GlobalSettings.User.HideTaskTrayIcon)
                        {
                            Win32NativeApi.SHMessageBoxCheck(IntPtr.Zero, AutoDaily.Properties.Resources.UiMsgLicensePeriodExpired, GlobalParams.ProductName, 0, 100, "{50C64215-C38A-4D43-9C9A-2C167BFD9C97}");
                        }
                    }));
                }
                AutoDailyLogger.Log.Info(AutoDaily.Properties.Resources.UiMsgLicensePeriodExpired);
                Thread.Sleep(1800000);
            }


        }

        /// <summary>
        /// Creates a .lnk in the log folder that points to the service log file under the system
        /// profile's local app data. The COM object made from the class id below is late-bound
        /// through dynamic for CreateShortcut, TargetPath, IconLocation and Save, and both COM
        /// objects are released afterwards. Errors are logged and swallowed.
        /// </summary>
        private void CreateShortcut()
        {
            try
            {
                dynamic shDesktop = System.Activator.CreateInstance(System.Type.GetTypeFromCLSID(new System.Guid("72C24DD5-D70A-438B-8A42-98424B88AFB8")));
                dynamic shortcut = shDesktop.CreateShortcut(Path.Combine(@GlobalParams.LogFolderPath, "CALVETO.Service.log.lnk"));

                string linkPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), @"config\systemprofile\AppData\Local\Gardalix\PasoLog\Logs\CALVETO.Service.log");
                shortcut.TargetPath = linkPath;
                // The ",0" suffix selects icon index 0 of the target file.
                shortcut.IconLocation = linkPath + ",0";
                shortcut.Save();

                System.Runtime.InteropServices.Marshal.FinalReleaseComObject(shortcut);
                System.Runtime.InteropServices.Marshal.FinalReleaseComObject(shDesktop);
            }
            catch (Exception ex)
            {
                AutoDailyLogger.Log.Error("CreateShortcut error", ex);
            }
        }

        /// <summary>
        /// Finds the parent by querying WMI Win32_Process for this process's ParentProcessId,
        /// parsing it as an int and reading that process's name. It returns false at the first step
        /// that fails, leaving the out value empty; a parent that has already exited makes
        /// GetProcessById throw and so also gives false. Example: a query result of "1234" that
        /// belongs to the service yields the service's name without ".exe", as ProcessName omits
        /// the extension.
        /// </summary>
        private bool GetParentProcessName(out string parentProcessName)
        {
            parentProcessName = "";

            int currentID = 0;
            try
            {
                currentID = Process.GetCurrentProcess().Id;
            }
            catch (Exception)
            {
                return false;
            }

            String parentProcessID;
            if (!AutoDailyDevKit.CommonFunc.GetFirstInfoFromWmi(
                                                $"SELECT ParentProcessId FROM Win32_Process WHERE ProcessId = {currentID}",
                                                "ParentProcessId", out parentProcessID))
            {
                return false;
            }
            int parentID = 0;
            if (!int.TryParse(parentProcessID, out parentID))
            {
                return false;
            }

            try
            {
                parentProcessName = Process.GetProcessById(parentID).ProcessName;
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// True only when the parent's name equals the service name, ignoring case; every lookup
        /// failure counts as not launched from the service.
        /// </summary>
        private bool LaunchedFromService()
        {
            string parentProcessName;
            if (!GetParentProcessName(out parentProcessName))
            {
                return false;
            }

            AutoDailyLogger.Log.Info($"parentProcessName:{parentProcessName}");
            try
            {
                if (string.Compare(parentProcessName, "CALVETO.Service", true) != 0)
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }



        /// <summary>
        /// Loops until CommonFunc.CheckLicense succeeds with a positive expiredCount. An invalid or
        /// expired license shows a message and runs the license input program; if that program
        /// exits with code 0 the whole process exits, otherwise the check repeats. The
        /// "authenticated" message appears only when at least one retry happened, so a valid
        /// license on the first pass shows nothing.
        /// </summary>
        private void CheckLicense()
        {
            bool once = false;
            while (true)
            {
                bool expired;
                Int64 expiredCount, more30DaysCount;
                bool result = CommonFunc.CheckLicense(out expired, out expiredCount, out more30DaysCount);
                // For example result true with expiredCount 12 breaks out; result true with
                // expiredCount 0 falls to the expired branch; result false always takes the
                // invalid branch whatever the count.
                if (result && expiredCount > 0)
                {
                    if (once)
                    {
                        MessageBox.Show(AutoDaily.Properties.Resources.UiMsgLicenseAuthenticated, GlobalParams.ProductName);
                    }
                    break;
                }
                else if (!result)
                {
                    MessageBox.Show(AutoDaily.Properties.Resources.UiMsgInvalidLicense, GlobalParams.ProductName);
                    BootLicenseInputExe();
                    once = true;
                }
                else if (expiredCount <= 0)
                {
                    MessageBox.Show(AutoDaily.Properties.Resources.UiMsgLicenseExpired, GlobalParams.ProductName);
                    BootLicenseInputExe();
                    once = true;
                }
            }
        }

        /// <summary>
        /// Debug and CooperateWithEx count as on only when their registry value is exactly 1;
        /// OemType is read as the enum, and server cooperation and cloud mode come from CommonFunc
        /// rather than direct reads. Must run before the startup branches that test these flags.
        /// </summary>
        private void ReadFromRegistry()
        {
            GlobalSettings.DebugMode = AutoDailyDevKit.CommonFunc.ReadFromReg<int>("Debug") == 1;
            GlobalSettings.CooperateWithServer = AutoDailyDevKit.CommonFunc.CooperateWithManager();
            GlobalSettings.OemType = AutoDailyDevKit.CommonFunc.ReadFromReg<OemType>("OemType");
            GlobalSettings.CooperateWithEx = AutoDailyDevKit.CommonFunc.ReadFromReg<int>("CooperateWithEx") == 1;
            GlobalSettings.UserSettingsUrl = AutoDailyDevKit.CommonFunc.ReadFromReg("UserSettingsUrl");
            GlobalSettings.IsCloud = AutoDailyDevKit.CommonFunc.IsCloud;
        }

        /// <summary>
        /// Loads policy, user settings and OAuth client data into GlobalSettings and MailSend. If
        /// the stored policy cannot be read, the user storage file is copied into the log area as
        /// failed_to_read_policy.sqlite, the default policy file is read instead and saved back as
        /// received info with flag 0 and empty message and client key, and a failed save is only
        /// logged. Returns false when no policy can be read, user settings come back null, or the
        /// OAuth file lacks its installed section, client id or client secret.
        /// </summary>
        private bool ReadPolicyAndUserSettings()
        {
            adjson.PolicyInfo policy;
            if (!TalviRia.CommonFunc.ReadPolicy(out policy))
            {
                AutoDailyLogger.Log.Info("failed to read policy file");

                if (File.Exists(GlobalParams.UserStoragePath))
                {
                    try
                    {
                        File.Copy(GlobalParams.UserStoragePath, GlobalParams.LogFolderPath + "failed_to_read_policy.sqlite", true);
                    }
                    catch (Exception _ex)
                    {
                        AutoDailyLogger.Log.Info(_ex.Message);
                    }
                }

                if (GlobalParams.DevelopMode)
                {
                    AutoDailyLogger.Log.Debug($"DefaultPolicyFilePath:{GlobalParams.DefaultPolicyFilePath}");
                }

                if (!AutoDailyDevKit.CommonFunc.ReadPolicy(GlobalParams.DefaultPolicyFilePath, out policy))
                {
                    AutoDailyLogger.Log.Info("failed to read default policy file");
                    return false;
                }
                if (!TalviRia.CommonFunc.WriteReceivedInfo(new adjson.ReceivedInfo { flag = 0, message = "", clientKey = "", policy = policy }))
                {
                    AutoDailyLogger.Log.Info("failed to write default policy file");
                }
            }
            // Stored before ReadUserSettings, which is passed the same policy object.
            GlobalSettings.PolicyInfo = policy;

            var userSettings = CommonFunc.ReadUserSettings(policy);
            if (userSettings == null)
            {
                return false;
            }
            GlobalSettings.User = userSettings;

            if (GlobalParams.DevelopMode)
            {
                AutoDailyLogger.Log.Debug($"GmailOAuthInfoFilePath:{GlobalParams.GmailOAuthInfoFilePath}");
            }
            GmailOAuthInfo gmailOAuthInfo;
            if (!AutoDailyDevKit.CommonFunc.ReadGmailOAuthInfo(GlobalParams.GmailOAuthInfoFilePath, out gmailOAuthInfo))
            {
                AutoDailyLogger.Log.Info("failed to read Gmail OAuth 2.0 Info file");
                return false;
            }
            // All three must be present; an installed section with an empty id or secret is
            // rejected just like an unreadable file.
            if ((gmailOAuthInfo.installed == null) ||
                    (string.IsNullOrEmpty(gmailOAuthInfo.installed.client_id)) || (string.IsNullOrEmpty(gmailOAuthInfo.installed.client_secret)))
            {
                AutoDailyLogger.Log.Info("Gmail OAuth 2.0 client id and/or client secret are null");
                return false;
            }
            GlobalSettings.GmailOAuthInfo = gmailOAuthInfo;
            // The client id and secret go into MailSend's static fields, where the mail sender
            // reads them when it builds its OAuth request.
            MailSend.MailSend.GmailOAuthClientId = gmailOAuthInfo.installed.client_id;
            MailSend.MailSend.GmailOAuthClientSecret = gmailOAuthInfo.installed.client_secret;

            return true;
        }


        /// <summary>
        /// Posts a ShowAppInfo with showApp true to the mailslot named SHOW_APP_MAILSLOT_NAME, the
        /// channel a second instance uses to reach the one holding the mutex.
        /// </summary>
        private static void ShowPreviousApp()
        {
            Mailslot.WriteToMailslot(GlobalParams.SHOW_APP_MAILSLOT_NAME, typeof(ShowAppInfo), new ShowAppInfo { showApp = true });
        }

        /// <summary>
        /// Loops until both the server URL and client key are set. When either is empty it reads
        /// server info from the registry, warns when the host is empty or when manual proxy is
        /// chosen without a proxy address, and launches the server setting program. If that program
        /// reports failure the process exits; otherwise the loop reads both values again.
        /// </summary>
        private void CooperateWithServerProcess()
        {
            // 設定ファイルを書いた時点で strServerUrl と strClientKey は変更されるので
            string strServerUrl;
            string strClientKey;

            ServerInfos serverInfos = new ServerInfos();
            while (true)
            {
                strServerUrl = AutoDailyDevKit.GlobalParams.ServerUrl;
                strClientKey = CommonFunc.GetClientKey();
                AutoDailyLogger.Log.Info($"serverUrl = {strServerUrl}");
                // Only whether the client key is set is logged, never the key itself.
                AutoDailyLogger.Log.Info($"ClientKey = {(String.IsNullOrEmpty(strClientKey) ? "(empty)" : "(set)")}");

                if (!String.IsNullOrEmpty(strServerUrl) && !String.IsNullOrEmpty(strClientKey))
                {
                    AutoDailyLogger.Log.Info($"ServerUrl:{strServerUrl}");
                    AutoDailyLogger.Log.Info($"ClientKey:(set)");
                    return;
                }
                // 設定ファイルが無い場合
                AutoDailyDevKit.CommonFunc.GetServerInfosFromReg(out serverInfos);
                if (String.IsNullOrEmpty(serverInfos.Host))
                {
                    MessageBox.Show(AutoDaily.Properties.Resources.UiMsgNeedHostAndPort, GlobalParams.ProductName);
                }
                else if ((String.IsNullOrEmpty(serverInfos.ProxySettings.ProxyAddress)) && (serverInfos.ProxySettings.ProxyManual))
                {
                    MessageBox.Show(AutoDaily.Properties.Resources.UiMsgNeedProxy, GlobalParams.ProductName);
                }
                // 親が無い場合は this = null 引数指定しない
                if (!CommonFunc.LaunchServerSettingExe())
                {
                    CloseMutexAndExit();
                }
            }

        }

        /// <summary>
        /// Releases and closes the mutex when it exists; called from CloseMutexAndExit and
        /// Application_Exit. ReleaseMutex needs the calling thread to own the mutex, which the
        /// startup thread gained through WaitOne.
        /// </summary>
        private void CloseMutex()
        {
            if (CheckMutex != null)
            {
                CheckMutex.ReleaseMutex();
                CheckMutex.Close();
            }
        }

        /// <summary>
        /// The mutex is released first so another instance can acquire it at once; Environment.Exit
        /// never returns, so no code after a call to this method runs.
        /// </summary>
        private void CloseMutexAndExit()
        {
            CloseMutex();

            Environment.Exit(0);
        }

        /// <summary>
        /// Runs the license input program and reads its exit code; code 0 ends this process, and
        /// any other code returns to CheckLicense, which checks the license again.
        /// </summary>
        private void BootLicenseInputExe()
        {
            int exitCode;
            AutoDailyDevKit.CommonFunc.LaunchExe(out exitCode, GlobalParams.LicenseInputExePath, "");
            if (exitCode == 0)
            {
                CloseMutexAndExit();
            }
        }

        /// <summary>
        /// On a normal application exit the mutex is released and closed so the next start can
        /// claim it.
        /// </summary>
        private void Application_Exit(object sender, ExitEventArgs e)
        {
            CloseMutex();
        }

        /// <summary>
        /// Collects timestamps of service log lines reporting one of four specific app versions.
        /// Service logs, without .lnk files, are copied from the user's Logs folder into the data
        /// directory's Backup folder, then read in descending path order. When a line carrying the
        /// AppCheckProc marker reports a version still in the target list, its timestamp is parsed
        /// and that version removed, so each version contributes at most one date. Returns false
        /// when no logs or no matching lines exist; otherwise the dates are sorted ascending.
        /// </summary>
        private bool GetAppVerDates(out List<DateTime> dates)
        {
            dates = new List<DateTime>();

            string backupFolderPath = Path.Combine(FltSettingFileIO.DATA_DIR, "Backup");
            string localFolderPath = Path.Combine(GlobalParams.SettingFolderPath, "Logs");

            // The Backup folder is created if absent so the copies below have somewhere to go;
            // DeviceconfRestoringEnd deletes it again.
            if (!Directory.Exists(backupFolderPath))
            {
                Directory.CreateDirectory(backupFolderPath);
            }

            System.IO.DirectoryInfo appLogDir = new System.IO.DirectoryInfo(localFolderPath);
            foreach (System.IO.FileInfo file in appLogDir.GetFiles("CALVETO.Service.log*"))
            {
                if (!file.Name.Contains("lnk"))
                {
                    File.Copy(file.FullName, Path.Combine(backupFolderPath, file.Name), true);
                }
            }

            var appLogFiles = Directory.GetFiles(backupFolderPath, "CALVETO.Service.log*");
            if (appLogFiles.Length < 1)
            {
                AutoDailyLogger.Log.Error("StandAlone deviceconf Restoring Failed(CALVETO.Service.log存在 X)");
                return false;
            }
            // Sort plus Reverse orders paths descending, so names with higher numeric suffixes are
            // read before shorter names that sort lower.
            Array.Sort(appLogFiles);
            Array.Reverse(appLogFiles);
            // Each version is removed once a date for it is recorded, and both loops stop as soon
            // as the list is empty.
            var objAppList = new List<string>() { "2.6.0.2", "2.6.1.1", "2.7.0.13", "2.7.1.2" };
            var appVer = "";
            foreach (var appLog in appLogFiles)
            {
                var readText = File.ReadAllLines(appLog);
                if (readText.Length >= 1)
                {
                    foreach (var line in readText)
                    {
                        if (line.Contains("(Gardalix.ADService.Service.AppCheckProc:0)"))
                        {
                            // The version is everything after "version:" up to the end of the
                            // line.
                            foreach (var item in Regex.Matches(line, @"version:(.+)$", RegexOptions.IgnoreCase))
                            {

                                appVer = ((Match)item).Groups[1].Value;
                            }
                            if (objAppList.Contains(appVer))
                            {
                                // Group 1 is the text before a comma that is followed by three
                                // characters and " [", so a line starting "yyyy-MM-dd HH:mm:ss,fff
                                // [" yields "yyyy-MM-dd HH:mm:ss", which DateTime.Parse reads with
                                // the current culture.
                                foreach (Match item in Regex.Matches(line, @"^(.+),... \[", RegexOptions.IgnoreCase))
                                {
                                    dates.Add(DateTime.Parse(item.Groups[1].Value));
                                }
                                objAppList.Remove(appVer);
                                appVer = "";
                            }
                        }
                        if (objAppList.Count < 1) { break; }
                    }
                    if (objAppList.Count < 1) { break; }
                }
            }

            if (dates.Count < 1)
            {
                AutoDailyLogger.Log.Error("StandAlone deviceconf Restoring Failed(対象アップデート存在 X)");

                return false;
            }
            // Ascending order lets DeviceconfRestoring treat dates[0] as the earliest pending
            // update time and drop it once a dump past it has been handled.
            dates.Sort();
            AutoDailyLogger.Log.Info("Dates Added : " + string.Join(", ", dates));

            return true;
        }

        /// <summary>
        /// True only for the fully open setting: enabled, all three device modes Accessable, no
        /// encryption and an empty white list.
        /// </summary>
        private bool IsDefaultDeviceConf(FltSetting setting)
        {
            if (
                setting.Uses == true &&
                setting.UsbMode == UsbMode.Accessable &&
                setting.CDvdMode == UsbMode.Accessable &&
                setting.WpdMode == UsbMode.Accessable &&
                setting.EncMode == EncryptionMode.None &&
                setting.WhiteList.Count == 0
            )
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Runs only while the current-user deviceconfRestored flag is not 1, and
        /// DeviceconfRestoringEnd sets it to 1 on every path that returns normally, so the work is
        /// attempted once. It copies device-control logs to the backup folder and walks their
        /// white-list dumps, tracking the setting in force before the current dump (ntAuthSetting),
        /// the dump being read (lastUselogSetting) and the chosen result (latestConfSetting). The
        /// result is applied only when it is non-default while the last dump is default.
        /// </summary>
        private void DeviceconfRestoring()
        {
            Int32 checkRestore;
            RegistryUtility.ReadFromRegCU(GlobalParams.REG_PATH + @"\Settings", "deviceconfRestored", out checkRestore);

            string localFolderPath = Path.Combine(FltSettingFileIO.DATA_DIR, "Logs");
            string backupFolderPath = Path.Combine(FltSettingFileIO.DATA_DIR, "Backup");
            bool checkrestored = false;
            if (checkRestore != 1)
            {
                // State 1 is sent at the start of a restore attempt; state 2 is sent in
                // DeviceconfRestoringEnd only when a setting was actually restored.
                CommonFunc.SendStandAloneInfoProc(1);

                AutoDailyLogger.Log.Info("StandAlone deviceconf Restoring Start");

                List<DateTime> dates;
                if (!GetAppVerDates(out dates))
                {
                    DeviceconfRestoringEnd(backupFolderPath, checkrestored);
                    return;
                }

                // Starts at DateTime.MinValue, so the first dump header read always counts as
                // newer.
                DateTime latestDate = new DateTime();

                // All three start as the fully open setting, so IsDefaultDeviceConf is true for
                // each of them until a dump changes it.
                FltSetting ntAuthSetting = new FltSetting
                {
                    Uses = true,
                    UsbMode = UsbMode.Accessable,
                    CDvdMode = UsbMode.Accessable,
                    WpdMode = UsbMode.Accessable,
                    EncMode = EncryptionMode.None,
                };

                FltSetting lastUselogSetting = new FltSetting
                {
                    Uses = true,
                    UsbMode = UsbMode.Accessable,
                    CDvdMode = UsbMode.Accessable,
                    WpdMode = UsbMode.Accessable,
                    EncMode = EncryptionMode.None,
                };

                FltSetting latestConfSetting = new FltSetting
                {
                    Uses = true,
                    UsbMode = UsbMode.Accessable,
                    CDvdMode = UsbMode.Accessable,
                    WpdMode = UsbMode.Accessable,
                    EncMode = EncryptionMode.None,
                };

                // The logs are copied and then read from the backup folder rather than from the
                // live Logs folder.
                CommonFunc.CopyDirectory(localFolderPath, backupFolderPath);

                var deviceCtlLogFiles = Directory.GetFiles(backupFolderPath, "CALVETO.DevCtl.log*");
                if (deviceCtlLogFiles.Length < 1)
                {
                    AutoDailyLogger.Log.Error("StandAlone deviceconf Restoring Failed(CALVETO.DevCtl.log X)");
                    DeviceconfRestoringEnd(backupFolderPath, checkrestored);
                    return;
                }
                Array.Sort(deviceCtlLogFiles);
                Array.Reverse(deviceCtlLogFiles);
                var foundF = false;
                foreach (var deviceCtlLog in deviceCtlLogFiles)
                {
                    var readText = File.ReadAllLines(deviceCtlLog);
                    if (readText.Length >= 1)
                    {
                        foreach (var line in readText)
                        {
                            // A header line starts a new dump, and its timestamp is the line with
                            // the header suffix removed. The dump's fields are parsed only when
                            // that timestamp is later than every header seen so far, which sets
                            // foundF; older or equal headers leave the following lines ignored.
                            if (line.Contains("-------- WHITE LIST DUMP --------"))
                            {
                                // A new list, as the previous dump's settings keep theirs.
                                lastUselogSetting.WhiteList = new List<FltWhiteListInfo>();

                                var logDate = DateTime.Parse(line.Replace(" [DEBUG] -------- WHITE LIST DUMP --------", string.Empty));
                                if (latestDate < logDate)
                                {
                                    latestDate = logDate;
                                    foundF = true;
                                }
                            }
                            else if (line.Contains("[DEBUG] Enable=") && foundF != false)
                            {
                                foreach (Match item in Regex.Matches(line, @"^*Enable=(.)", RegexOptions.IgnoreCase))
                                {
                                    // Enable=1 means enabled; any other single character after "="
                                    // means disabled.
                                    lastUselogSetting.Uses = item.Groups[1].Value == "1" ? true : false;
                                }
                            }
                            else if (line.Contains("[DEBUG] UsbMode=") && foundF != false)
                            {
                                foreach (Match item in Regex.Matches(line, @"^*UsbMode=(.), CDvdMode=(.), WpdMode=(.)", RegexOptions.IgnoreCase))
                                {
                                    // Each mode is one digit cast straight to UsbMode, so a digit
                                    // that is not a defined member still casts without error.
                                    lastUselogSetting.UsbMode = (UsbMode)int.Parse(item.Groups[1].Value);
                                    lastUselogSetting.CDvdMode = (UsbMode)int.Parse(item.Groups[2].Value);
                                    lastUselogSetting.WpdMode = (UsbMode)int.Parse(item.Groups[3].Value);
                                }
                            }
                            else if (line.Contains("[DEBUG] EncryptionMode=") && foundF != false)
                            {
                                foreach (Match item in Regex.Matches(line, @"^*EncryptionMode=(.)", RegexOptions.IgnoreCase))
                                {
                                    lastUselogSetting.EncMode = (EncryptionMode)int.Parse(item.Groups[1].Value);
                                }
                            }
                            else if (line.Contains("[DEBUG] > ") && foundF != false)
                            {
                                // Each "> " line adds the rest of the line as a device serial with
                                // an empty comment to the current dump's white list.
                                foreach (Match item in Regex.Matches(line, @">\s(.+)$", RegexOptions.IgnoreCase))
                                {
                                    FltWhiteListInfo deviceList = new FltWhiteListInfo
                                    {
                                        Serial = item.Groups[1].Value,
                                        Comment = "",
                                    };
                                    lastUselogSetting.WhiteList.Add(deviceList);
                                }
                            }
                            else if (line.Contains("[DEBUG] --------------------------------"))
                            {
                                // The separator closes an accepted dump. If the earliest pending
                                // update date is before this dump, the pre-dump setting becomes
                                // the candidate when it was restricted and this dump is default,
                                // and that update date is dropped; otherwise the same test picks
                                // this dump itself. Either way this dump becomes the setting in
                                // force for the next one. Example: pre-dump setting blocks USB,
                                // this dump is fully open and an update date lies before it, so
                                // the USB-blocking setting is kept as the candidate.
                                if (foundF != false)
                                {
                                    if (dates[0] < latestDate)
                                    {
                                        if (!IsDefaultDeviceConf(ntAuthSetting) && IsDefaultDeviceConf(lastUselogSetting))
                                        {
                                            latestConfSetting.Uses = ntAuthSetting.Uses;
                                            latestConfSetting.UsbMode = ntAuthSetting.UsbMode;
                                            latestConfSetting.CDvdMode = ntAuthSetting.CDvdMode;
                                            latestConfSetting.WpdMode = ntAuthSetting.WpdMode;
                                            latestConfSetting.EncMode = ntAuthSetting.EncMode;
                                            latestConfSetting.WhiteList = ntAuthSetting.WhiteList;
                                        }
                                        dates.Remove(dates[0]);
                                    }
                                    else if (!IsDefaultDeviceConf(ntAuthSetting) && IsDefaultDeviceConf(lastUselogSetting))
                                    {
                                        latestConfSetting.Uses = lastUselogSetting.Uses;
                                        latestConfSetting.UsbMode = lastUselogSetting.UsbMode;
                                        latestConfSetting.CDvdMode = lastUselogSetting.CDvdMode;
                                        latestConfSetting.WpdMode = lastUselogSetting.WpdMode;
                                        latestConfSetting.EncMode = lastUselogSetting.EncMode;
                                        latestConfSetting.WhiteList = lastUselogSetting.WhiteList;
                                    }
                                    ntAuthSetting.Uses = lastUselogSetting.Uses;
                                    ntAuthSetting.UsbMode = lastUselogSetting.UsbMode;
                                    ntAuthSetting.CDvdMode = lastUselogSetting.CDvdMode;
                                    ntAuthSetting.WpdMode = lastUselogSetting.WpdMode;
                                    ntAuthSetting.EncMode = lastUselogSetting.EncMode;
                                    ntAuthSetting.WhiteList = lastUselogSetting.WhiteList;

                                    // Cleared so lines after the separator are ignored until the
                                    // next newer header.
                                    foundF = false;
                                }
                            }
                            // Scanning stops once every update date has been consumed.
                            if (dates.Count < 1) { break; }
                        }
                        if (dates.Count < 1) { break; }
                    }
                }

                // Applied only when the chosen setting is restricted and the last dump read is
                // fully open, that is, the logs show a restriction that the latest dump no longer
                // carries.
                if (!IsDefaultDeviceConf(latestConfSetting) && IsDefaultDeviceConf(lastUselogSetting))
                {

                    // The file name is appended to SettingFolderPath as a plain string, and the
                    // saved file's path is passed to the service in the notification below.
                    string tempPathName = GlobalParams.SettingFolderPath + "_deviceconf.dat";
                    if (FltSettingFileIO.Save(tempPathName, latestConfSetting))
                    {
                        int wpdFunc = latestConfSetting.GetWpdFuncValue();
                        // The notification runs on a background task so startup does not wait for
                        // it: up to 16 attempts, as retry counts from 15 down to 0 inclusive, 10
                        // seconds apart, stopping at the first result of 0. checkrestored is set
                        // right away without waiting for the task.
                        var task = System.Threading.Tasks.Task.Factory.StartNew(() =>
                        {
                            int retry = 15;
                            var ret = 0;
                            // func carries the WPD value shifted into the upper 16 bits; for
                            // example a value of 3 becomes 196608.
                            var info = new NotifyUsbWpdChangeInfo
                            {
                                changed = 65537,
                                func = wpdFunc << 16,
                                deviceConfPathName = tempPathName,
                                hardwareIds = string.Empty
                            };
                            while (0 <= retry--)
                            {
                                // product usb change request
                                ret = Mailslot.WriteToMailslotToService(GlobalParams.NOTIFY_USB_WPD_CHANGE_MAILSLOT_NAME, typeof(NotifyUsbWpdChangeInfo), info);
                                if (ret == 0)
                                {
                                    break;
                                }
                                // The sleep follows every failed attempt, including the last, so
                                // all 16 failing take about 160 seconds.
                                Thread.Sleep(10*1000);
                            }
                        });
                        AutoDailyLogger.Log.Info($"deviceconf : Enable={latestConfSetting.Uses} UsbMode={latestConfSetting.UsbMode} CDvdMode={latestConfSetting.CDvdMode} WpdMode={latestConfSetting.WpdMode} EncryptionMode={latestConfSetting.EncMode}");
                        AutoDailyLogger.Log.Info("StandAlone Restoring FltSettingFileIO.Save() OK");
                        checkrestored = true;

                    }
                    else
                    {
                        AutoDailyLogger.Log.Error("StandAlone Restoring FltSettingFileIO.Save() Failed");
                    }
                }
                else
                {
                    AutoDailyLogger.Log.Info("StandAlone deviceconf don't need change");
                }
            }

            DeviceconfRestoringEnd(backupFolderPath, checkrestored);
        }

        /// <summary>
        /// Runs on every restore outcome: the backup folder and its contents are removed, state 2
        /// is reported only after a restore, and the flag is written as 1 so later starts skip the
        /// restore.
        /// </summary>
        private void DeviceconfRestoringEnd(string path, bool checkrestored)
        {

            // バックアップフォルダを削除
            if (Directory.Exists(path)) { Directory.Delete(path, true); }

            if (checkrestored)
            {
                // 設定反映のため、少し待機してから送信
                Thread.Sleep(5000);
                CommonFunc.SendStandAloneInfoProc(2);
            }
            RegistryUtility.WriteToRegCU(GlobalParams.REG_PATH + @"\Settings", "deviceconfRestored", 1);
            AutoDailyLogger.Log.Info("StandAlone deviceconf Restoring End");

        }
        /// <summary>
        /// NetworkChange raises this on a background thread for each address change. Under
        /// eventLock it rescans Wi-Fi and sends only when there was no previous snapshot or the
        /// SSID changed. previousWifi becomes the new scan, null included when not on Wi-Fi, so
        /// reconnecting later to the same SSID is sent again.
        /// </summary>
        private static void OnNetworkAddressChanged(object sender, EventArgs e)
        {
            lock (eventLock)
            {
                currentWifi = GetConnectedWifiInfo();
                if (currentWifi != null)
                {
                    // With previousWifi set, sameWifi is true exactly when the scan returned
                    // previousWifi because the SSID matched.
                    if (previousWifi == null || !sameWifi)
                    {
                        SendWifiInfoProc(currentWifi);
                    }
                }
                // Reset each time so a stale true from one event never suppresses the send on the
                // next.
                sameWifi = false;
                previousWifi = currentWifi;
            }
        }

        /// <summary>
        /// Sends stored unsent Wi-Fi records plus the given one, up to 3 tries with a 500 ms pause
        /// after each, the successful one included: a first-try success costs one call and 0.5 s,
        /// three failures cost three calls and 1.5 s. SetPeriodExpired receives the final result.
        /// On success the storage manager's Remove is called; on failure the given record is added
        /// to storage. The wifiSending flag makes an overlapping call return at once.
        /// </summary>
        private static void SendWifiInfoProc(WifiInfo info)
        {
            try
            {
                if (wifiSending) { AutoDailyLogger.Log.Info($"Already Sending Wifi"); return; }
                wifiSending = true;

                // GetLogList(-1) supplies the stored records; the new record is appended after
                // them, so older records come first in the list sent.
                var sendInfo = Singleton<WifiInfoStorageManager>.Instance.GetLogList(-1).ToList();
                if (info != null)
                {
                    sendInfo.Add(info);
                }

                int cnt = 0, ret = 1;
                while (cnt < 3 && ret != 0)
                {
                    ret = Commands.SendWifiInfo(CommonFunc.GetClientConnectionUrl(), CommonFunc.AccountId, CommonFunc.GetClientKey(), CommonFunc.IsCloud, sendInfo);
                    AutoDailyLogger.Log.Info($"SendWifi() ret:{ret} cnt:{cnt}");
                    cnt++;
                    Thread.Sleep(500);
                }
                CommonFunc.SetPeriodExpired(ret);
                if (ret == 0)
                {
                    Singleton<WifiInfoStorageManager>.Instance.Remove();
                }
                else
                {
                    // 送信失敗の場合は最後の情報を保存
                    Singleton<WifiInfoStorageManager>.Instance.Add(info);
                }
            }
            catch (Exception ex)
            {
                AutoDailyLogger.Log.Error($"SendWifiInfoProc Exception:{ex.Message}");
                AutoDailyLogger.Log.Error($"SendWifiInfoProc StackTrace:{ex.StackTrace}");
            }
            wifiSending = false;
        }

        /// <summary>
        /// Runs "netsh wlan show interfaces" up to five times, sleeping one second before each run,
        /// and reads the first SSID, BSSID, authentication and channel values. The first four runs
        /// decode the output as Shift_JIS, the fifth as UTF-8. No SSID returns null at once; an
        /// SSID equal to previousWifi's returns that object and sets sameWifi. On runs one to four
        /// an unknown or empty authentication triggers another run; on the fifth it is accepted.
        /// </summary>
        private static WifiInfo GetConnectedWifiInfo()
        {
            int cnt = 0;
            while (cnt < 5)
            {
                try
                {
                    System.Threading.Thread.Sleep(1000);
                    cnt++;
                    var process = new Process();
                    process.StartInfo.FileName = "netsh";
                    process.StartInfo.Arguments = "wlan show interfaces";
                    process.StartInfo.RedirectStandardOutput = true;
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.CreateNoWindow = true;

                    // Change encoding if not found
                    if (cnt == 5)
                    {
                        // English
                        process.StartInfo.StandardOutputEncoding = Encoding.UTF8;
                    }
                    else
                    {
                        // Navite
                        process.StartInfo.StandardOutputEncoding = Encoding.GetEncoding("Shift_JIS");
                    }

                    process.Start();
                    // The whole output is read before WaitForExit, so netsh cannot block on a full
                    // output pipe while this thread waits for it.
                    string output = process.StandardOutput.ReadToEnd();
                    process.WaitForExit();

                    string ssid = null;
                    string bssid = null;
                    string auth = null;
                    string channel = null;

                    Match ssidMatch = Regex.Match(output, @"SSID\s*:\s*(.+)");
                    if (ssidMatch.Success)
                    {
                        ssid = ssidMatch.Groups[1].Value.Trim();
                    }

                    // An empty or absent SSID means no connected wireless interface, and null is
                    // returned without further attempts.
                    if (string.IsNullOrEmpty(ssid))
                    {
                        return null;
                    }

                    // previous
                    if (previousWifi != null && ssid.Equals(previousWifi.Ssid))
                    {
                        sameWifi = true;
                        return previousWifi;
                    }

                    Match bssidMatch = Regex.Match(output, @"BSSID\s*:\s*(.+)");
                    // Authentication and channel labels are matched in English or Japanese, so
                    // either language of netsh output parses.
                    Match authMatch = Regex.Match(output, @"(?:Authentication|認証)\s*:\s*(.+)");
                    Match channelMatch = Regex.Match(output, @"(?:Channel|チャネル)\s*:\s*(.+)");

                    if (bssidMatch.Success)
                    {
                        bssid = bssidMatch.Groups[1].Value.Trim();
                    }
                    if (authMatch.Success)
                    {
                        auth = authMatch.Groups[1].Value.Trim();
                    }
                    if (channelMatch.Success)
                    {
                        channel = channelMatch.Groups[1].Value.Trim();
                    }

                    if (cnt < 5)
                    {
                        // Retries only on runs one to four; the fifth run keeps whatever
                        // authentication it found, which then maps to level 0.
                        if (auth == "unknown" || auth == "不明" || string.IsNullOrEmpty(auth))
                        {
                            AutoDailyLogger.Log.Info($"Auth Problem:{auth}");
                            continue;
                        }
                    }

                    //認証のレベルを数字で返すように修正
                    int authentication = MapAuthenticationToLevel(auth);

                    WifiInfo info = new WifiInfo()
                    {
                        OperationDateTime = DateTime.Now.AddSeconds(-cnt),
                        Ssid = ssid,
                        Bssid = bssid,
                        Authentication = authentication,
                        Channel = channel,
                        AuthString = auth
                    };

                    AutoDailyLogger.Log.Info($"GetWifiInfo Time:{info.OperationDateTime.ToString("yyyy-MM-dd HH:mm:ss")} Ssid:{info.Ssid} Bssid:{info.Bssid} Auth:{info.Authentication} Channel:{info.Channel} AuthString:{info.AuthString}");
                    return info;
                }
                catch (Exception ex)
                {
                    AutoDailyLogger.Log.Error($"GetWifiInfo Exception:{ex.Message}");
                    AutoDailyLogger.Log.Error($"GetWifiInfo StackTrace:{ex.StackTrace}");
                    // Any exception returns null at once; the remaining attempts are not tried.
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// Maps the authentication text to a level by case-insensitive substring: open, including
        /// the Japanese label, gives 1, WEP 2, WPA 3, WPA2 4, WPA3 5, and null or unrecognised text
        /// 0. WPA3 and WPA2 are tested before plain WPA because their names also contain "wpa";
        /// "WPA2-Personal" gives 4 and "WPA3-Personal" gives 5.
        /// </summary>
        private static int MapAuthenticationToLevel(string authentication)
        {
            if (authentication == null) return 0;

            string authLower = authentication.ToLower();

            if (authLower.Contains("open") || authLower.Contains("オープン"))
                return 1;
            if (authLower.Contains("wep"))
                return 2;
            if (authLower.Contains("wpa3"))
                return 5;
            if (authLower.Contains("wpa2"))
                return 4;
            if (authLower.Contains("wpa"))
                return 3;

            return 0; // Unknown
        }
    }
}
