using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using log4net;
using NorlaDor;

namespace Gardalix.ADService
{
    /// <summary>
    /// The service body Topshelf starts and stops: every minute AppCheckProc logs the service's
    /// version and keeps the client program running in the active user's session.
    /// </summary>
    public class Service
    {
        #region P/invoke: process in the user's session

        [DllImport("wtsapi32.dll", SetLastError = true)]
        static extern bool WTSQueryUserToken(uint sessionId, out IntPtr token);

        [DllImport("userenv.dll", SetLastError = true)]
        static extern bool CreateEnvironmentBlock(out IntPtr environment, IntPtr token, bool inherit);

        [DllImport("userenv.dll", SetLastError = true)]
        static extern bool DestroyEnvironmentBlock(IntPtr environment);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        static extern bool CreateProcessAsUser(IntPtr token, string applicationName, string commandLine,
            IntPtr processAttributes, IntPtr threadAttributes, bool inheritHandles, uint creationFlags,
            IntPtr environment, string currentDirectory, ref STARTUPINFO startupInfo, out PROCESS_INFORMATION processInformation);

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        struct STARTUPINFO
        {
            public int cb;
            public string lpReserved;
            public string lpDesktop;
            public string lpTitle;
            public int dwX, dwY, dwXSize, dwYSize, dwXCountChars, dwYCountChars, dwFillAttribute, dwFlags;
            public short wShowWindow, cbReserved2;
            public IntPtr lpReserved2, hStdInput, hStdOutput, hStdError;
        }

        [StructLayout(LayoutKind.Sequential)]
        struct PROCESS_INFORMATION
        {
            public IntPtr hProcess, hThread;
            public int dwProcessId, dwThreadId;
        }

        const uint CREATE_UNICODE_ENVIRONMENT = 0x00000400;
        // WTSGetActiveConsoleSessionId's answer when no session is attached to the console.
        const uint NO_SESSION = 0xFFFFFFFF;

        #endregion

        static readonly ILog Log = LogManager.GetLogger(GlobalParams.LOGGER_NAME);

        readonly string MAIN_APP = "CALVETO.MainApp";
        readonly int PERIOD = 60 * 1000;

        readonly string name;
        readonly string version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        readonly object passLock = new object();
        Timer timer;

        public Service(string name)
        {
            this.name = name;
            GlobalParams.Message = message => Log.Warn(message);
        }

        public void Start()
        {
            Log.Info($"{name} start");
            // The first pass runs before Start returns, then one every minute.
            AppCheckProc(null);
            timer = new Timer(AppCheckProc, null, PERIOD, PERIOD);
        }

        public void Stop()
        {
            timer.Change(Timeout.Infinite, Timeout.Infinite);
            timer.Dispose();
            // Waits for a pass that is still running.
            lock (passLock) { }
            Log.Info($"{name} stop");
        }

        /// <summary>
        /// Logs the version (014 reads these lines from CALVETO.Service.log), then starts the
        /// client program in the console session's user when it is not running. Without a user
        /// session the pass logs that and the next pass tries again.
        /// </summary>
        private void AppCheckProc(object state)
        {
            lock (passLock)
            {
                Log.Info($"{name} version:{version}");
                try
                {
                    if (Process.GetProcessesByName(MAIN_APP).Length > 0)
                    {
                        return;
                    }

                    uint sessionId;
                    try
                    {
                        sessionId = Utility.GetActiveSessionId();
                    }
                    catch (Exception ex)
                    {
                        // No session API outside Windows.
                        Log.Warn($"{MAIN_APP} not running, no user session found: {ex.Message}");
                        return;
                    }
                    if (sessionId == NO_SESSION)
                    {
                        Log.Warn($"{MAIN_APP} not running, no user session found");
                        return;
                    }

                    // The client program sits in the install folder, one level above this service.
                    string appPath = Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(
                        Assembly.GetExecutingAssembly().Location)), MAIN_APP + ".exe");
                    StartInSession(sessionId, appPath);
                }
                catch (Exception ex)
                {
                    Log.Error($"AppCheckProc error: {ex}");
                }
            }
        }

        /// <summary>
        /// Starts the program with the session user's token, environment and desktop, so this
        /// service becomes its parent process.
        /// </summary>
        private void StartInSession(uint sessionId, string appPath)
        {
            IntPtr token;
            if (!WTSQueryUserToken(sessionId, out token))
            {
                // 1008 (no token): nobody is logged on in that session yet.
                Log.Warn($"WTSQueryUserToken session {sessionId} error: {Marshal.GetLastWin32Error()}");
                return;
            }

            IntPtr environment = IntPtr.Zero;
            try
            {
                if (!CreateEnvironmentBlock(out environment, token, false))
                {
                    environment = IntPtr.Zero;
                }

                var startupInfo = new STARTUPINFO();
                startupInfo.cb = Marshal.SizeOf(typeof(STARTUPINFO));
                startupInfo.lpDesktop = @"winsta0\default";
                PROCESS_INFORMATION processInfo;
                if (CreateProcessAsUser(token, null, $"\"{appPath}\"", IntPtr.Zero, IntPtr.Zero, false,
                    CREATE_UNICODE_ENVIRONMENT, environment, Path.GetDirectoryName(appPath), ref startupInfo, out processInfo))
                {
                    Log.Info($"{MAIN_APP} started in session {sessionId}, process {processInfo.dwProcessId}");
                    Win32NativeApi.CloseHandle(processInfo.hThread);
                    Win32NativeApi.CloseHandle(processInfo.hProcess);
                }
                else
                {
                    Log.Warn($"CreateProcessAsUser {appPath} error: {Marshal.GetLastWin32Error()}");
                }
            }
            finally
            {
                if (environment != IntPtr.Zero)
                {
                    DestroyEnvironmentBlock(environment);
                }
                Win32NativeApi.CloseHandle(token);
            }
        }
    }
}
