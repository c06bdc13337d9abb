/*
 * Pings the server whose address comes from a delegate, on a timer, and stores each result as a
 * running-state entry through the storage base class. Start creates one Ping and a timer that
 * fires at once and then every 300000 ms (five minutes). Each tick runs SendPingProc on a new
 * background thread, which sends an asynchronous ping with a 5000 ms timeout. Ping_PingCompleted
 * stores state 1 for success and 2 for any other status. Stop sets the shared aborted flag,
 * disposes the timer and detaches the Ping.
 */
using ADMonitorPlugIn;
using ADMonitorPlugIn.SpecificInterface;
using TalviRia.StorageManager;
using System;
using System.Text;
using System.Net.NetworkInformation;
using System.Threading;
using System.ComponentModel.Composition;

namespace TalviRia.Monitor
{
    [ExportMonitorPlugInAttribute()]
    [ExportMonitorDelete()]
    [ExportStorageMonitor(MonitoringId.RunningState, typeof(RunningStateInfo))]
    [ExportRunningState()]
    [MonitoringIdAttribute(MonitoringId.RunningState)]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class RunningStateManager : BaseStorageMonitor<RunningStateStorageManager, RunningStateInfo>, IMonitorPlugIn, IMonitorDelete, IStorageMonitor, IRunningState, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Non-null means monitoring is running; Start uses this to ignore a second call, and Stop
        /// clears it.
        /// </summary>
        private Timer timer = null;
        /// <summary>
        /// Volatile because Stop writes it while timer callbacks and ping threads read it on other
        /// threads.
        /// </summary>
        private volatile bool aborted = false;
        /// <summary>
        /// One Ping is reused for every tick, with its completion handler attached once in Start.
        /// </summary>
        private Ping mainPing = null;

        [Import("CooperateWithServer", typeof(bool))]
        private bool CooperateWithServer { get; set; }
        [Import("Message", typeof(Action<string>))]
        private Action<string> Message { get; set; }
        [Import("PerformanceLog", typeof(Action<string>))]
        private Action<string> PerformanceLog { get; set; }
        [Import("TraceLog", typeof(Action<string>))]
        private Action<string> TraceLog { get; set; }

        /// <summary>
        /// This is not imported; only SetParameter fills it, and IsSetupMonitoring throws while it
        /// is still null and cooperation is on.
        /// </summary>
        private Func<string> ServerUrl { get; set; }

        private MonitoringPriority monitoringPriority = MonitoringPriority.Normal;

        /// <summary>
        /// MEF calls this once imports are set; it checks only Message, so the other delegates may
        /// still be missing.
        /// </summary>
        public void OnImportsSatisfied()
        {
            if (Message == null)
            {
                throw new NotImplementedException("Injection Parameter is not set");
            }
        }


        public void SetParameter(Func<string> serverUrl)
        {
            ServerUrl = serverUrl;
        }

        #region BaseStorageMonitorの実装

        /// <summary>
        /// 監視が設定されているか
        /// </summary>
        /// <returns></returns>
        protected override bool IsSetupMonitoring()
        {
            if (!CooperateWithServer)
            {
                // 処理対象外なので終了
                return false;
            }
            if (ServerUrl == null)
            {
                throw new NotImplementedException("Parameter is not set");
            }

            // 有効な監視情報
            return true;
        }
        #endregion

        #region Monitoring制御
        /// <summary>監視を開始</summary>
        public void Start()
        {
            InitializeStorage(Message);

            // Storage is initialised before this check, so that happens even when cooperation is
            // off and nothing else starts.
            if (!IsSetupMonitoring())
            {
                return;
            }

            if (timer != null)
            {
                return;
            }

            aborted = false;
            StartStorage();
            mainPing = new Ping();
            mainPing.PingCompleted += Ping_PingCompleted;

            // The priority is read on every tick, so SetMonitoringPriority takes effect from the
            // next thread onward.
            timer = new Timer((state) => { 
                if (!aborted)
                {
                    Thread thread = new Thread(new ThreadStart(SendPingProc));
                    thread.IsBackground = true;
                    thread.Priority = monitoringPriority.GetThreadPriority();
                    thread.Start();
                }
            }, null, 0, 300000);
        }

        private void SendPingProc()
        {
            DateTime startTime = DateTime.Now;
            string perfomanceLog = "RunningState monitor :\t\t" + startTime.ToString("HH:mm:ss.fff") + "\t";
            try
            {
                if (ServerUrl != null)
                {
                    ServerUrl();
                }
                // SendAsync returns before the reply arrives; it sets TTL 64 and don't-fragment,
                // and Ping_PingCompleted handles the result.
                mainPing.SendAsync(ServerUrl(), 5000, Encoding.ASCII.GetBytes("Gardalix PasoLog"), new PingOptions(64, true), null);
            }
            catch (Exception ecp)
            {
                Message?.Invoke(ecp.Message);
                // A ping that cannot even be sent is recorded as state 2, the same value as an
                // unreachable server. After Stop (which also drops mainPing) nothing is recorded.
                if (!aborted)
                {
                    Detected(new RunningStateInfo()
                    {
                        OperationDateTime = DateTime.Now,
                        State = 2
                    });
                }
            }
            // The time measured covers only issuing the request, not waiting for the reply; any
            // failure while logging goes to Message with its stack trace.
            try
            {
                DateTime endTime = DateTime.Now;
                perfomanceLog += endTime.ToString("HH:mm:ss.fff") + "\t";
                var processTIme = endTime - startTime;
                perfomanceLog += processTIme.ToString();
                PerformanceLog(perfomanceLog);
            }
            catch (Exception ecp)
            {
                Message(ecp.Message);
                Message(ecp.StackTrace);
            }
        }

        /// <summary>監視を停止</summary>
        public void Stop()
        {
            // This is the same gate as in Start, so when cooperation is off no timer was created
            // and there is nothing to release.
            if (!IsSetupMonitoring())
            {
                return;
            }

            // The flag is set first so that a timer callback already running starts no new thread
            // while the timer is disposed.
            aborted = true;

            if (timer != null)
            {
                timer.Dispose();
                timer = null;
            }

            if (mainPing != null)
            {
                // The handler is removed before cancelling, so a late or cancelled completion is
                // not recorded.
                mainPing.PingCompleted -= Ping_PingCompleted;
                mainPing.SendAsyncCancel();
                mainPing = null;
            }

            StopStorage();
        }

        public void SetMonitoringPriority(MonitoringPriority priority)
        {
            monitoringPriority = priority;
        }

        private void Ping_PingCompleted(object sender, PingCompletedEventArgs e)
        {
            // A cancelled request is ignored, and an error is only reported through Message, with
            // no state stored.
            if (!e.Cancelled)
            {
                if (e.Error != null)
                {
                    Message?.Invoke(e.Error.Message);
                }
                else
                {
                    // Example: TimedOut or DestinationHostUnreachable both give false and are
                    // stored as 2.
                    bool result = e.Reply.Status == IPStatus.Success;
                    Detected(new RunningStateInfo()
                    {
                        OperationDateTime = DateTime.Now,
                        State = (result ? 1 : 2)
                    });
                }
            }
        }
        #endregion
    }
}
