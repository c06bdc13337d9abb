using AutoDailyDevKit;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;

namespace CALVETO.Service.Monitor
{
    public partial class MyService : ServiceBase
    {
        #region P/invoke: Service Win32

        [DllImport("advapi32.dll", SetLastError = true)]
        static extern bool SetServiceStatus(IntPtr handle, ref ServiceStatus serviceStatus);

        public enum ServiceState
        {
            SERVICE_STOPPED = 0x00000001,
            SERVICE_START_PENDING = 0x00000002,
            SERVICE_STOP_PENDING = 0x00000003,
            SERVICE_RUNNING = 0x00000004,
            SERVICE_CONTINUE_PENDING = 0x00000005,
            SERVICE_PAUSE_PENDING = 0x00000006,
            SERVICE_PAUSED = 0x00000007,
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct ServiceStatus
        {
            public int dwServiceType;
            public ServiceState dwCurrentState;
            public int dwControlsAccepted;
            public int dwWin32ExitCode;
            public int dwServiceSpecificExitCode;
            public int dwCheckPoint;
            public int dwWaitHint;
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool Wow64DisableWow64FsRedirection(ref IntPtr ptr);

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool Wow64RevertWow64FsRedirection(IntPtr ptr);

        #endregion

        /// <summary>
        /// Diagnostic messages only reach the event log when debugMode is set; warnings and
        /// exceptions elsewhere call EventLog.WriteEntry directly and are always written.
        /// </summary>
        private void WriteEntry(string message)
        {
            if (debugMode)
            {
                EventLog.WriteEntry(message);
            }
        }

        readonly string TARGET_SERVICE = "CALVETO.Service";
        readonly int DUE_TIME = 60 * 1000;
        readonly int PERIOD = 60 * 1000;

        Timer timer;
        // 1 while a pass runs; a tick that finds it set is skipped
        int running = 0;
        public ManualResetEvent myEvent = null;
        readonly bool debugMode;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MyService()
        {
            InitializeComponent();
            timer = null;
            myEvent = new ManualResetEvent(true);
            WriteEntry("constructor");
        }

        /// <summary>
        /// サービスの開始処理
        /// </summary>
        /// <param name="args">コマンドライン引数</param>
        protected override void OnStart(string[] args)
        {
            WriteEntry("OnStart() Start");

            // The first check runs one minute after start, then every minute. Callbacks run on
            // thread-pool threads; a tick that comes while a slow pass still runs is skipped.
            timer = new Timer(
                new TimerCallback(OnTimer), null, DUE_TIME, PERIOD);

            // SERVICE_RUNNINGを設定
            var status = new ServiceStatus();
            status.dwCurrentState = ServiceState.SERVICE_RUNNING;
            // The status struct is otherwise zeroed, so service type, accepted controls and exit
            // codes are all reported as 0. Without advapi32 (outside Windows) the call fails and is logged.
            try
            {
                SetServiceStatus(this.ServiceHandle, ref status);
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry($"Exception {ex.Message}");
            }

            if (CommonFunc.IsCloud)
            {
                try
                {
                    // The tool sits two directory levels above this assembly, under Recovery\Tool.
                    // The process is not awaited, so the update check runs alone.
                    string recoveryToolPath = Path.Combine(
                        Path.GetDirectoryName(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)), "Recovery", "Tool", "RecoveryTool.exe");
                    if (File.Exists(recoveryToolPath))
                    {
                        var proc = new ProcessStartInfo
                        {
                            FileName = recoveryToolPath,
                            Arguments = "/UpdateCheck",
                            CreateNoWindow = true,
                            UseShellExecute = false
                        };
                        Process.Start(proc);
                    }
                }
                catch (Exception ex)
                {
                    EventLog.WriteEntry($"Exception {ex.Message}");
                }
            }

            WriteEntry("OnStart() End");
        }

        /// <summary>
        /// 定期ハンドラ
        /// </summary>
        /// <param name="state"></param>
        private void OnTimer(object state)
        {
            WriteEntry("OnTimer() Start");
            if (Interlocked.Exchange(ref running, 1) == 1)
            {
                return;
            }
            // The event is cleared for the length of one pass so OnStop can wait until the pass
            // finishes. An exception thrown before Set leaves it cleared, and OnStop then times
            // out.
            myEvent.Reset();
            CheckDriverProc();

            // Each monitored service is paired with the routine that rebuilds it when the service
            // control manager cannot find it.
            var serviceResetCode = new[]
            {
                new { TargetService = TARGET_SERVICE, ReInstallFunc = new Action(ReInstallCalvetoService) },
                new { TargetService = "CALVETO.DevCtl", ReInstallFunc = new Action(ReInstallUsbFltSv) }
            };

            foreach (var values in serviceResetCode)
            {
                try
                {
                    using (var svc = new ServiceController(values.TargetService))
                    {
                        // Only Stopped and Paused are handled; pending states are left for a later
                        // pass.
                        if (svc.Status == ServiceControllerStatus.Stopped)
                        {
                            svc.Start();
                            EventLog.WriteEntry($"{values.TargetService} start");
                        }
                        else if (svc.Status == ServiceControllerStatus.Paused)
                        {
                            svc.Continue();
                            EventLog.WriteEntry($"{values.TargetService} continue");
                        }
                    }
                }
                catch (InvalidOperationException ex)
                {
                    EventLog.WriteEntry($"InvalidOperationException {ex.Message}");
                    // A service that exists but fails to start throws here too; only one the
                    // service control manager does not know (ERROR_SERVICE_DOES_NOT_EXIST) is rebuilt.
                    if ((ex.InnerException as Win32Exception)?.NativeErrorCode == 1060)
                    {
                        values.ReInstallFunc();
                    }
                }
                catch (Exception ex)
                {
                    EventLog.WriteEntry($"Exception {ex.Message}");
                }
            }

            running = 0;
            myEvent.Set();
            WriteEntry("OnTimer() End");
        }

        private void CheckDriverProc()
        {
            // The driver check uses WMI queries, so it is skipped entirely until the Winmgmt
            // service is running.
            bool wmiRunning = false;
            try
            {
                ServiceController sv = ServiceController.GetServices().FirstOrDefault(
                  i => String.Compare(i.ServiceName, "Winmgmt", true) == 0);
                if (sv != null && sv.Status == ServiceControllerStatus.Running)
                {
                    wmiRunning = true;
                }
            }
            catch (Exception)
            {
            }

            if (!wmiRunning)
            {
                // WMI not yet running
                EventLog.WriteEntry("WMI not running.");
                return;
            }

            bool usbflt = false;
            try
            {
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(
                "root\\CIMV2", "SELECT * FROM Win32_SystemDriver WHERE Name='usbflt'"))
                {
                    foreach (ManagementObject queryObj in searcher.Get())
                    {
                        // One matching driver row is enough to treat usbflt as installed.
                        usbflt = true;
                        break;
                    }
                }
            }
            catch (Exception)
            {
                // A failed query does not show the driver missing, so nothing is reinstalled this pass
                return;
            }

            if (!usbflt)
            {
                EventLog.WriteEntry("usbflt not exist.");
                var usbfltInfPath = "usbflt.inf";
                var usbfltSysPath = "usbflt.sys";
                var infPath = Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(
                    Assembly.GetExecutingAssembly().Location)), usbfltInfPath);
                EventLog.WriteEntry($"infPath: {infPath}");
                if (!File.Exists(infPath))
                {
                    EventLog.WriteEntry($"{usbfltInfPath} not exist.");
                    return;
                }

                var sysPath = Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(
                    Assembly.GetExecutingAssembly().Location)), usbfltSysPath);
                EventLog.WriteEntry($"sysPath: {sysPath}");
                if (!File.Exists(sysPath))
                {
                    EventLog.WriteEntry($"{usbfltSysPath} not exist.");
                    return;
                }

                IntPtr OldValue = IntPtr.Zero;

                try
                {
                    // rundll32 has to be resolved from the native System32 rather than the
                    // redirected 32-bit folder, so redirection stays off until the finally block
                    // restores it.
                    Wow64DisableWow64FsRedirection(ref OldValue);
                    var proc = Process.Start(@"rundll32.exe",
                        $"syssetup, SetupInfObjectInstallAction DefaultInstall 128 {infPath}");
                    proc.WaitForExit();

                    ServiceController sv = new ServiceController("CALVETO.DevCtl");
                    // CALVETO.DevCtl is restarted after the driver installs so it picks up the
                    // new filter. Each wait is capped at one minute.
                    WaitForStopService(sv);
                    WaitForStartService(sv);
                }
                catch (Exception ex)
                {
                    EventLog.WriteEntry($"Exception {ex.Message}");
                }
                finally
                {
                    Wow64RevertWow64FsRedirection(OldValue);
                }
            }
        }

        /// <summary>
        /// Returns false on any failure, including a one-minute timeout, and logs the full
        /// exception.
        /// </summary>
        private bool WaitForStartService(ServiceController sc)
        {
            bool startRet = true;
            try
            {
                sc.Start();
                sc.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromMinutes(1));
                EventLog.WriteEntry($"Starting service {sc.ServiceName} OK.");
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry(ex.ToString());
                startRet = false;
            }

            return startRet;
        }

        private bool WaitForStopService(ServiceController sc)
        {
            bool ret = true;
            try
            {
                sc.Stop();
                sc.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromMinutes(1));
                EventLog.WriteEntry($"Stopping service {sc.ServiceName} OK.");
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry(ex.ToString());
                ret = false;
            }

            return ret;
        }

        private void ReInstallCalvetoService()
        {
            var calvetoServicePath = Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(
                Assembly.GetExecutingAssembly().Location)), "Service", "CALVETO.Service.exe");
            EventLog.WriteEntry($"calvetoServicePath: {calvetoServicePath}");
            if (!File.Exists(calvetoServicePath))
            {
                return;
            }

            try
            {
                // The sequence is uninstall, install, start, each run to exit before the next.
                // Exit codes are never checked, so a failed step does not stop the later ones.
                var proc = Process.Start(calvetoServicePath, @"uninstall");
                proc.WaitForExit();
                EventLog.WriteEntry($"{TARGET_SERVICE} uninstalled");

                proc = Process.Start(calvetoServicePath, @"install");
                proc.WaitForExit();
                EventLog.WriteEntry($"{TARGET_SERVICE} installed");

                proc = Process.Start(calvetoServicePath, @"start");
                proc.WaitForExit();
                EventLog.WriteEntry($"{TARGET_SERVICE} started");
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry($"Exception {ex.Message}");
            }
        }

        private void ReInstallUsbFltSv()
        {
            var usbfltSvPath = Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(
                Assembly.GetExecutingAssembly().Location)), Environment.Is64BitOperatingSystem ? "x64" : "x86", "CALVETO.DevCtl.exe");
            EventLog.WriteEntry($"CALVETO.DevCtl Path: {usbfltSvPath}");
            if (!File.Exists(usbfltSvPath))
            {
                return;
            }

            string serviceName = "CALVETO.DevCtl";
            try
            {
                // Deleting first clears any leftover registration so create does not fail. The
                // space after "binpath=" and "start=" is required by sc.exe syntax.
                var proc = Process.Start("sc.exe", $"delete {serviceName}");
                proc.WaitForExit();
                EventLog.WriteEntry($"{serviceName} uninstalled");
                proc = Process.Start("sc.exe", $"create {serviceName} binpath= \"{usbfltSvPath}\"");
                proc.WaitForExit();
                EventLog.WriteEntry($"{serviceName} installed");

                proc = Process.Start("sc.exe", $"config {serviceName} start= auto");
                proc.WaitForExit();
                proc = Process.Start("sc.exe", $"start {serviceName}");
                proc.WaitForExit();
                EventLog.WriteEntry($"{serviceName} started");
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry($"Exception {ex.Message}");
            }
        }

        /// <summary>
        /// サービスの停止処理
        /// </summary>
        protected override void OnStop()
        {
            WriteEntry("OnStop() Start");

            if (timer != null)
            {
                try
                {
                    // The timer is stopped before disposal so no new pass begins while OnStop
                    // waits on the event.
                    timer.Change(Timeout.Infinite, Timeout.Infinite);
                }
                catch (Exception)
                {
                }
                timer.Dispose();
                timer = null;
            }

            bool timeout = false;
            bool exception = false;
            try
            {
                // Waits up to 60 s for a running pass to finish. The event starts signalled, so
                // this returns at once if no pass has run.
                if (!myEvent.WaitOne(60000))
                {
                    EventLog.WriteEntry("timeout");
                    timeout = true;
                }
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry($"Exception {ex.Message}");
                exception = true;
            }

            // SERVICE_STOPPEDを設定
            var status = new ServiceStatus();
            // A timeout or wait failure reports STOP_PENDING instead of STOPPED.
            status.dwCurrentState = (timeout || exception) ? ServiceState.SERVICE_STOP_PENDING : ServiceState.SERVICE_STOPPED;
            try
            {
                SetServiceStatus(this.ServiceHandle, ref status);
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry($"Exception {ex.Message}");
            }

            WriteEntry("OnStop() End");
        }

        /// <summary>
        /// サービスが一時停止されるときの処理（任意実装）
        /// </summary>
        protected override void OnPause()
        {
            WriteEntry("OnPause() Start");

            if (timer != null)
            {
                try
                {
                    timer.Change(Timeout.Infinite, Timeout.Infinite);
                }
                catch (Exception)
                {
                }
            }

            // SERVICE_PAUSEDを設定
            var status = new ServiceStatus();
            status.dwCurrentState = ServiceState.SERVICE_PAUSED;
            SetServiceStatus(this.ServiceHandle, ref status);
            WriteEntry("OnPause() End");
        }

        /// <summary>
        /// サービスが一時停止から直ったときの処理（任意実装）
        /// </summary>
        protected override void OnContinue()
        {
            WriteEntry("OnContinue() Start");
            if (timer != null)
            {
                try
                {
                    // Resuming runs a check immediately, then returns to the one-minute period.
                    timer.Change(0, PERIOD);
                }
                catch (Exception)
                {
                }
            }

            // SERVICE_RUNNINGを設定
            var status = new ServiceStatus();
            status.dwCurrentState = ServiceState.SERVICE_RUNNING;
            SetServiceStatus(this.ServiceHandle, ref status);

            WriteEntry("OnContinue() End");
        }
    }
}
