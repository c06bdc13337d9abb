/*
 * Samples client load on a background thread and hands it out as top-N records for each period.
 * OnImportsSatisfied reads the measure type and interval from the injected policy. Start runs only
 * when server cooperation is on and the type is 0; it primes the total-CPU counter and launches
 * GetClientLoadInfo. Every interval, that thread adds per-process CPU seconds and working sets,
 * used system memory and network byte deltas into dictionaries guarded by measureLock.
 * GetClientLoadList reads those totals under the same lock, yields CPU, memory and network
 * records, and then resets them through MeasureInfoClear so the next period starts at zero.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Threading;
using ADMonitorPlugIn;
using adjson;
using System.ComponentModel.Composition;
using ADMonitorPlugIn.SpecificInterface;

namespace TalviRia.Monitor
{
    /// <summary>
    /// クライアント負荷計測
    /// </summary>
    [ExportMonitorPlugIn,
ExportClientLoad, MonitoringId(MonitoringId.ClientLoad),
PartCreationPolicy(CreationPolicy.Shared)]
    public class ClientLoadManager : IMonitorPlugIn, IClientLoad, IPartImportsSatisfiedNotification
    {
        #region 定数
        /// <summary>
        /// Type codes passed as the first argument of each ClientLoadInfo record: CPU top list,
        /// memory top list, and the single network record.
        /// </summary>
        private const int LOAD_CPU = 1; // CPU
        private const int LOAD_MEMORY = 2; // メモリ
        private const int LOAD_NETWORK = 3; // ネットワーク
        /// <summary>
        /// Category, counter and instance names that make TotalCpuMonitor read processor time
        /// summed over all processors.
        /// </summary>
        private const string PROCESSOR = "Processor";
        private const string PROCESS_CPU = "% Processor Time";
        private const string TOTAL = "_Total";
        #endregion

        #region フィールド変数
        /// <summary>
        /// Applied to the sampling thread only when Start creates it, so a later
        /// SetMonitoringPriority affects only the next thread.
        /// </summary>
        MonitoringPriority monitoringPriority = MonitoringPriority.Normal;

        /// <summary>
        /// Starts at 1 so monitoring stays off until the policy or ChangeMeasureType sets 0, the
        /// only value IsSetupMonitoring accepts.
        /// </summary>
        private byte measureType = 1;
        /// <summary>
        /// Sleep length between samples in seconds; OnImportsSatisfied and ChangeInterval only
        /// accept values of 60 or more.
        /// </summary>
        private int interval = 60; // ポリシーから取得。秒
        /// <summary>
        /// Maximum length of the CPU and memory top lists built in GetClientLoadList.
        /// </summary>
        private int listTopNumber = 10; // TOP取得数
        /// <summary>
        /// Held for a whole sample in GetClientLoadInfo and for a whole enumeration of
        /// GetClientLoadList, so a list never sees a half-written sample.
        /// </summary>
        private readonly object measureLock = new object();
        /// <summary>
        /// Volatile because the sampling thread polls it without the lock while Stop and Start set
        /// it from another thread.
        /// </summary>
        private volatile Boolean stopFlg = false;
        /// <summary>
        /// Keyed by process ID and holding CPU seconds, so TotalProcTime counts only CPU used since
        /// the process was first seen.
        /// </summary>
        Dictionary<int, double> StartTotalProcTime = new Dictionary<int, double>(); // プロセスの開始時点のCPU時間
        Dictionary<int, double> OldTotalProcTime = new Dictionary<int, double>(); // プロセスの前回➀時点のCPU時間
        Dictionary<int, DateTime> LastMonitorTime = new Dictionary<int, DateTime>(); // プロセスの前回➀の時間
        Dictionary<int, double> MeasurementTimeBetweenInterval = new Dictionary<int, double>(); // プロセスの@計測期間の秒数
        /// <summary>
        /// Keyed by process name rather than ID, so every process with the same name adds into one
        /// entry.
        /// </summary>
        Dictionary<String, double> CpuUsageBetweenInterval = new Dictionary<string, double>(); // CPUプロセスの@計測期間の使用量
        /// <summary>
        /// Sum of working-set bytes over every sample and every process of that name;
        /// GetClientLoadList divides by MeasureCountBetweenInterval to get an average.
        /// </summary>
        Dictionary<String, long> MemoryUsageBetweenInterval = new Dictionary<string, long>(); // メモリプロセスの@計測期間の使用量
        Dictionary<int, String> ProcessName = new Dictionary<int, String>(); // プロセス名
        Dictionary<String, String> ProcessModuleFileName = new Dictionary<string, string>(); // フルパスのファイル名
        Dictionary<String, long> NetworkRcevLastMonitor = new Dictionary<string, long>(); // ネットワーク受信データの前回計測値
        Dictionary<String, long> NetworkSendLastMonitor = new Dictionary<string, long>(); // ネットワーク送信データの前回計測値
        /// <summary>
        /// Start of the current period; GetClientLoadList divides CPU seconds by the time elapsed
        /// since this.
        /// </summary>
        DateTime LastFetchTime = DateTime.Now;
        private Thread getInfoThread = null;
        /// <summary>
        /// Number of samples taken in the current period, used as the divisor for both memory
        /// averages.
        /// </summary>
        private int MeasureCountBetweenInterval = 0;

        /// <summary>
        /// Created in Start; its NextValue returns the average over the span since the previous
        /// NextValue call.
        /// </summary>
        private PerformanceCounter TotalCpuMonitor = null; // 全体CPU負荷計測。user+kernel
        private float totalCpuValue = 0;

        /// <summary>
        /// Sum of used system memory in kilobytes over the period's samples.
        /// </summary>
        private double TotalMemoryUsageBetweenInterval = 0; // @計測期間の合計メモリ使用量

        /// <summary>
        /// Bytes received since the last clear, summed over every interface that passes the filter
        /// in GetClientLoadInfo.
        /// </summary>
        private long TcpRcevData = 0; // ネットワーク受信量（TCP）
        private long TcpSendData = 0; // ネットワーク送信量（TCP）

        /// <summary>
        /// Rebuilt on each sample with its start time, finish time and duration, then handed to
        /// PerformanceLog.
        /// </summary>
        private string LogText = ""; // 計測時間記録用文字列

        private int DictionaryKey = 0; // プロセスのディクショナリキー（プロセスID）

        private Process p = null;

        #region 依存性注入プロパティー
        /// <summary>
        /// サーバー間でのやり取りをするかどうか
        /// </summary>
        [Import("CooperateWithServer", typeof(bool))]
        private bool CooperateWithServer { get; set; }

        /// <summary>
        /// メッセージを表示する
        /// </summary>
        [Import("Message", typeof(Action<string>))]
        private Action<string> Message { get; set; }

        /// <summary>
        /// パフォマンスログを表示する
        /// </summary>
        [Import("PerformanceLog", typeof(Action<string>))]
        private Action<string> PerformanceLog { get; set; }

        /// <summary>
        /// 詳細トレースログを表示する
        /// </summary>
        [Import("TraceLog", typeof(Action<string>))]
        private Action<string> TraceLog { get; set; }

        /// <summary>
        /// ポリシー内容を得る
        /// </summary>
        [Import("PolicyInfo", typeof(Func<PolicyInfo>))]
        private Func<PolicyInfo> PolicyInfo { get; set; }
        #endregion
        #endregion

        #region IPartImportsSatisfiedNotification メンバ

        /// <summary>
        /// 依存性注入が完了した通知
        /// </summary>
        public void OnImportsSatisfied()
        {
            // Both imports are called without a null check below, so the part refuses to finish
            // composition without them.
            if (this.PolicyInfo == null || this.Message == null)
            {

                throw new NotImplementedException("Injection Parameter is not set");
            }

            // The policy delegate is called once for each value read here.
            this.measureType = this.PolicyInfo().s0176; // 計測タイプ取得
            // Intervals under 60 seconds are ignored and the current value, 60 by default, is
            // kept.
            if (this.PolicyInfo().s0177 >= 60)
            { // 計測間隔取得
                this.interval = this.PolicyInfo().s0177;
            }

            Message?.Invoke(string.Format("  measureType={0} interval={1}", this.measureType, this.interval));
        }

        private bool IsSetupMonitoring()
        {
            // Both conditions must hold; for example with CooperateWithServer false, a measure
            // type of 0 still leaves monitoring off.
            if (this.CooperateWithServer && this.measureType == 0)
            {
                return true;
            }
            Message?.Invoke(string.Format("  monitoring off"));
            return false;
        }
        #endregion

        #region IMonitorPlugIn メンバ
        /// <summary>
        /// 計測開始
        /// </summary>
        public void Start()
        {
            // 計測を行うかどうか？
            if (!this.IsSetupMonitoring())
            {
                return;
            }

            // A second Start while the sampling thread exists does nothing; Stop sets the field
            // back to null.
            if (this.getInfoThread == null)
            {
                try
                {
                    // The counter of an earlier Start is released before it is replaced.
                    TotalCpuMonitor?.Dispose();
                    // Counter for "_Total" of "% Processor Time", the processor time of all
                    // processors together.
                    TotalCpuMonitor = new PerformanceCounter();
                    TotalCpuMonitor.CategoryName = PROCESSOR;
                    TotalCpuMonitor.CounterName = PROCESS_CPU;
                    TotalCpuMonitor.InstanceName = TOTAL;
                    // ---全体のCPU値---
                    Thread getTotalCpu = new System.Threading.Thread(new ThreadStart(GetTotalUseCpu));
                    // Run on a separate thread so a stalled counter cannot hold Start; the first
                    // NextValue of a rate counter only takes a baseline and returns 0, so this
                    // call lets the read in GetClientLoadList return the average since Start.
                    Message?.Invoke("GetTotalUseCpu start");
                    getTotalCpu.Start();
                    // Waits up to 300 seconds; on timeout the thread is aborted and Start goes on
                    // without a primed value.
                    if (getTotalCpu.Join(TimeSpan.FromSeconds(300)) == false)
                    {
                        getTotalCpu.Abort();
                        Message?.Invoke("GetTotalUseCpuがタイムアウトしました。");
                    }

                    // The baselines of an earlier run are dropped, so the first sample after a
                    // restart does not add the CPU time and traffic of the stopped time.
                    StartTotalProcTime.Clear();
                    OldTotalProcTime.Clear();
                    LastMonitorTime.Clear();
                    NetworkRcevLastMonitor.Clear();
                    NetworkSendLastMonitor.Clear();

                    // Also sets LastFetchTime, so the first period is measured from here.
                    MeasureInfoClear();
                    // Cleared before the thread starts, because the loop exits at once while the
                    // flag is still true.
                    this.stopFlg = false;

                    // スレッドの生成と起動
                    this.getInfoThread = new Thread(new ThreadStart(GetClientLoadInfo));
                    // A background thread does not keep the process alive on exit.
                    this.getInfoThread.IsBackground = true;
                    this.getInfoThread.Priority = this.monitoringPriority.GetThreadPriority();
                    this.getInfoThread.Start();
                }
                catch (Exception ex)
                {
                    Message?.Invoke(string.Format("  Exception ClientLoadManager Start. ex={0} stacktrace={1}",
                                                ex.Message, ex.StackTrace));
                    // A failed Start also makes GetClientLoadList yield nothing until a later
                    // Start succeeds.
                    this.stopFlg = true;
                }
            }
        }

        /// <summary>
        /// クライアント負荷取得ループ
        /// </summary>
        private void GetClientLoadInfo()
        {
            TraceLog?.Invoke(string.Format("GetClientLoadInfo start"));

            // WindowsManagementInstrumentation情報取得用   
            ManagementClass mc = new ManagementClass("Win32_Process");

            // Checked again inside the lock, because Stop can set the flag while this thread waits
            // for a running GetClientLoadList to release it.
            while (!this.stopFlg)
            {
                TraceLog?.Invoke(string.Format("GetClientLoadInfo interval ..."));
                lock (this.measureLock)
                {
                    if (stopFlg)
                    {
                        break;
                    }
                    TraceLog?.Invoke(string.Format("GetClientLoadInfo interval start"));

                    // Counted even when the WMI or memory reads below fail, so such a sample still
                    // enlarges the memory divisor.
                    MeasureCountBetweenInterval++; // 取得回数カウントアップ
                    DateTime monitorTime = DateTime.Now; // 今回時刻
                    LogText = "ClientLoad monitor :\t\t" + monitorTime.ToString("HH:mm:ss.fff") + "\t";

                    try
                    {
                        // Each pass runs a fresh Win32_Process query, so the process list is
                        // current for each sample.
                        foreach (ManagementObject mo in mc.GetInstances())
                        {
                            try
                            {
                                // p and DictionaryKey are fields and keep the previous iteration's
                                // values, so if GetProcessById throws (the process exited between
                                // the WMI enumeration and this call) the catch logs the previous
                                // process's ID and name.
                                // The previous process's object is released once the next one is
                                // taken, so the catch can still log its name.
                                Process process = Process.GetProcessById(Convert.ToInt32(mo.GetPropertyValue("ProcessId")));
                                p?.Dispose();
                                p = process;
                                DictionaryKey = p.Id;
                                // These checks only add missing entries, so values recorded at the
                                // first sight of an ID or name are kept until MeasureInfoClear
                                // removes them.
                                if (!this.StartTotalProcTime.ContainsKey(DictionaryKey))
                                {
                                    this.StartTotalProcTime[DictionaryKey] = p.TotalProcessorTime.TotalSeconds;
                                }
                                // Keyed by name, so the path of the first process seen with that
                                // name is the one reported; a null ExecutablePath throws on
                                // ToString and the generic catch skips that process.
                                if (!this.ProcessModuleFileName.ContainsKey(p.ProcessName))
                                {
                                    this.ProcessModuleFileName[p.ProcessName] = mo.GetPropertyValue("ExecutablePath").ToString();
                                }
                                if (!this.ProcessName.ContainsKey(p.Id))
                                {
                                    this.ProcessName[p.Id] = p.ProcessName;
                                }
                                // Starting at 0 matches the first TotalProcTime, which is also 0,
                                // so the first sample of a process adds no CPU time.
                                if (!this.OldTotalProcTime.ContainsKey(DictionaryKey))
                                {
                                    this.OldTotalProcTime[DictionaryKey] = 0;
                                }
                                if (!this.LastMonitorTime.ContainsKey(DictionaryKey))
                                {
                                    this.LastMonitorTime[DictionaryKey] = monitorTime;
                                }
                                if (!MeasurementTimeBetweenInterval.ContainsKey(DictionaryKey))
                                {
                                    MeasurementTimeBetweenInterval[DictionaryKey] = 0;
                                }
                                // These maps are keyed by the name stored for this ID, so
                                // processes sharing a name share one total.
                                if (!CpuUsageBetweenInterval.ContainsKey(ProcessName[p.Id]))
                                {
                                    CpuUsageBetweenInterval[ProcessName[p.Id]] = 0;
                                }
                                if (!MemoryUsageBetweenInterval.ContainsKey(ProcessName[p.Id]))
                                {
                                    MemoryUsageBetweenInterval[ProcessName[p.Id]] = 0;
                                }


                                // 変換（Secondを得る）
                                double TotalProcTime = p.TotalProcessorTime.TotalSeconds - StartTotalProcTime[DictionaryKey];

                                // Example: first seen at 12.5 CPU seconds, so Start is 12.5 and
                                // TotalProcTime is 0; at the next sample, 14.0 gives TotalProcTime
                                // 1.5 and adds 1.5 - 0 = 1.5; then 14.3 gives 1.8 and adds 0.3.
                                TraceLog?.Invoke(string.Format("  interval CPU monitorTime={0} processId={1} processsName={2} CpuUsage={3} measurementTime={4} ",
                                                        monitorTime, DictionaryKey, p.ProcessName, TotalProcTime - OldTotalProcTime[DictionaryKey],
                                                        monitorTime.Subtract(LastMonitorTime[DictionaryKey]).TotalSeconds));
                                TraceLog?.Invoke(string.Format("  interval memory monitorTime={0} processId={1} processsName={2} memoryUsage={3}",
                                monitorTime, DictionaryKey, p.ProcessName, p.WorkingSet64));

                                // プロセスの@計測期間のCPU使用量（Ctrl秒）
                                CpuUsageBetweenInterval[ProcessName[p.Id]] += TotalProcTime - OldTotalProcTime[DictionaryKey];

                                // プロセスの@計測期間のMemory使用量（バイト)を集計する
                                MemoryUsageBetweenInterval[ProcessName[p.Id]] += p.WorkingSet64;

                                // プロセスのInterval時点の計測間隔量を集計する
                                MeasurementTimeBetweenInterval[DictionaryKey] += monitorTime.Subtract(LastMonitorTime[DictionaryKey]).TotalSeconds;

                                // 今回計測値を保持する
                                OldTotalProcTime[DictionaryKey] = TotalProcTime;
                                // Both baselines are saved only after a successful pass, so a
                                // process that throws midway keeps its old baseline and its CPU is
                                // counted at the next good sample.
                                LastMonitorTime[DictionaryKey] = monitorTime;
                            }
                            catch (Win32Exception)
                            {
                                // Expected when a process cannot be opened or has exited; the
                                // sample carries on with the next process.
                                TraceLog?.Invoke(string.Format("  Win32Exception processId={0} processsName={1}", DictionaryKey, p.ProcessName));
                            }
                            catch (Exception)
                            {
                                TraceLog?.Invoke(string.Format("  Exception processId={0} processsName={1}", DictionaryKey, p.ProcessName));
                            }
                        }

                        // システム全体のメモリ使用量を加算する
                        TotalMemoryUsageBetweenInterval += GetTotalUseMemory();
                        // Reports the running sum in kilobytes; on a failed query
                        // GetTotalUseMemory returns 0 and nothing is added.
                        TraceLog?.Invoke(string.Format("  interval memory monitorTime={0} totalMemoryUsage={1}",
                        monitorTime, TotalMemoryUsageBetweenInterval));
                    }
                    catch (Exception ex)
                    {
                        // A failed WMI enumeration drops only the process part of this sample; the
                        // network part below still runs.
                        Message?.Invoke(string.Format("  Exception ClientLoadManager GetClientLoadInfo. ex={0} stacktrace={1}",
                                                ex.Message, ex.StackTrace));
                    }

                    try
                    {
                        // Interfaces are read on every sample, so adapters that come up later join
                        // once their first baseline is taken.
                        NetworkInterface[] nis = NetworkInterface.GetAllNetworkInterfaces();

                        for (var i = 0; i < nis.Length; i++)
                        {
                            NetworkInterface ni = nis[i];

                            // Loopback and tunnel interfaces are skipped, as are any that are not
                            // up or lack IPv4.
                            if (ni.OperationalStatus == OperationalStatus.Up && // インターフェースの動作状態が「動作中」
                                ni.NetworkInterfaceType != NetworkInterfaceType.Loopback && // ループバック いじゃない
                                ni.NetworkInterfaceType != NetworkInterfaceType.Tunnel && // トンネル型 いじゃない
                                ni.Supports(NetworkInterfaceComponent.IPv4)) // IPv4をサポートしているインターフェイスだけ
                            {
                                // The byte counters are totals since the interface started, so
                                // only the difference from the last stored reading is added.
                                IPv4InterfaceStatistics stat = ni.GetIPv4Statistics();

                                // 受領データ
                                if (NetworkRcevLastMonitor.ContainsKey(ni.Name))
                                {
                                    // The first time a name is seen only the baseline below is
                                    // stored; a counter that fell, as after an adapter reset, adds
                                    // nothing. Example: last 1,000,000 and now 1,250,000 adds
                                    // 250,000.
                                    if (stat.BytesReceived > NetworkRcevLastMonitor[ni.Name])
                                    {
                                        TcpRcevData += stat.BytesReceived - NetworkRcevLastMonitor[ni.Name];
                                    }
                                    TraceLog?.Invoke(string.Format("  interval network monitorTime={0} networkInterfacename={1} bytesReceived={2} last={3} recv={4} total={5}",
                                        monitorTime, ni.Name,
                                        stat.BytesReceived, NetworkRcevLastMonitor[ni.Name],
                                        stat.BytesReceived - NetworkRcevLastMonitor[ni.Name],
                                        TcpRcevData));
                                }
                                // 送信データ
                                if (NetworkSendLastMonitor.ContainsKey(ni.Name))
                                {
                                    if (stat.BytesSent > NetworkSendLastMonitor[ni.Name])
                                    {
                                        TcpSendData += stat.BytesSent - NetworkSendLastMonitor[ni.Name];
                                    }
                                    TraceLog?.Invoke(string.Format("  interval network monitorTime={0} networkInterfacename={1} bytesSent={2} last={3} send={4} total={5}",
                                        monitorTime, ni.Name,
                                        stat.BytesSent, NetworkSendLastMonitor[ni.Name],
                                        stat.BytesSent - NetworkSendLastMonitor[ni.Name],
                                        TcpSendData));
                                }
                                // Baselines are keyed by interface name and kept across
                                // MeasureInfoClear, so the next period continues from this
                                // reading.
                                NetworkRcevLastMonitor[ni.Name] = stat.BytesReceived;
                                NetworkSendLastMonitor[ni.Name] = stat.BytesSent;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Message?.Invoke(string.Format("  network info fetch failed. ex={0} stacktrace={1}", 
                                        ex.Message, ex.StackTrace));
                    }

                    //計測時間記録
                    try
                    {
                        // The duration covers the whole sample, WMI and network reads included.
                        DateTime finishTime = DateTime.Now;

                        LogText += finishTime.ToString("HH:mm:ss.fff") + "\t";
                        // 計測にかかった時間
                        TimeSpan elapsedTime = finishTime - monitorTime;
                        LogText += elapsedTime.ToString();

                        // 計測時間記録
                        PerformanceLog.Invoke(LogText);
                    }
                    catch (Exception ex)
                    {
                        // A logging failure is reported and the loop goes on.
                        Message?.Invoke(ex.Message);
                        Message?.Invoke(ex.StackTrace);
                    }

                    TraceLog?.Invoke(string.Format("GetClientLoadInfo interval end"));
                }

                // 普段はsleepで待機 1秒毎に終了フラグチェック
                DateTime tempTime = DateTime.Now;
                // Sleeps in one-second steps so Stop is seen within about a second; the lock is
                // released here, so GetClientLoadList can run during the wait.
                for (int i = 0; i < this.interval; i++)
                {
                    if (this.stopFlg)
                    {
                        break;
                    }
                    Thread.Sleep(1000);
                    // Stops once the wall-clock wait reaches the interval, even if sleeps ran
                    // long; the interval is reread every pass, so ChangeInterval takes effect in
                    // the current wait.
                    if (DateTime.Now.Subtract(tempTime).TotalSeconds >= this.interval)
                    {
                        break;
                    }
                }
                TraceLog?.Invoke(string.Format("GetClientLoadInfo interval wait end"));
            }

            TraceLog?.Invoke(string.Format("GetClientLoadInfo end"));
        }


        /// <summary>
        /// 計測中止
        /// </summary>
        public void Stop()
        {
            // Without a running thread Stop does nothing, and stopFlg keeps its value.
            if (this.getInfoThread != null)
            {
                try
                {
                    // After Stop the flag stays true, so GetClientLoadList yields nothing until
                    // Start clears it.
                    this.stopFlg = true;

                    // スレッドの終了まで待機する
                    this.getInfoThread.Join();
                    this.getInfoThread = null;
                }
                catch (Exception ex)
                {
                    Message?.Invoke(string.Format("  Exception ClientLoadManager Stop. ex={0} stacktrace={1}",
                                                ex.Message, ex.StackTrace));
                }
            }
        }

        /// <summary>スレッド優先度設定
        /// </summary>
        public void SetMonitoringPriority(MonitoringPriority priority)
        {
            // Read only by Start when it creates the sampling thread.
            this.monitoringPriority = priority;
        }
        #endregion

        #region IClientLoad メンバ

        /// <summary>
        /// クライアント負荷リスト取得処理
        /// </summary>
        public IEnumerable<ClientLoadInfo> GetClientLoadList()
        {
            // Nothing runs until the caller enumerates, because this is an iterator; an early exit
            // here skips the finally block, so the period's data is kept.
            if (this.stopFlg)
            {
                yield break;
            }
            TraceLog?.Invoke(string.Format("GetClientLoadList ..."));

            // The lock is held from the first MoveNext until enumeration ends or the enumerator is
            // disposed, so the sampling thread waits that whole time; stopping early without
            // disposing leaves it held.
            lock (this.measureLock)
            {
                if (this.stopFlg)
                {
                    yield break;
                }

                try
                {
                    TraceLog?.Invoke(string.Format("GetClientLoadList start stopFlg={0}", stopFlg));

                    // Per-process CPU seconds are divided by processors times seconds, so a
                    // process using every processor the whole period rates 100.
                    int ProcessorCount = System.Environment.ProcessorCount;

                    // 今回計測時間
                    DateTime fetchTime = System.DateTime.Now;

                    // 取得間隔
                    double measureTimeBetweenFetch = fetchTime.Subtract(this.LastFetchTime).TotalSeconds;
                    // LastFetchTime is set by MeasureInfoClear, so this spans from the previous
                    // list (or Start) to now, however many samples fell in it.
                    TraceLog?.Invoke(string.Format("  fetchTime={0}  measureTimeBetweenFetch={1}", fetchTime, measureTimeBetweenFetch));

                #region CPU

                    #region CPUリストを作る

                    // Sum of the nonzero per-name CPU seconds; it is only traced and is not put in
                    // any record.
                    double totalCpuUsage = 0; // CPU使用量の合計
                    var cpuTopList = new List<String>();
                    TraceLog?.Invoke(string.Format("  cpu usage list full view. keys count={0}", CpuUsageBetweenInterval.Keys.Count));
                    foreach (var key in CpuUsageBetweenInterval.Keys)
                    {
                        try
                        {
                            // Names with exactly zero CPU seconds are left out of the CPU list and
                            // out of totalCpuUsage.
                            if (CpuUsageBetweenInterval[key] == 0)
                            {
                                TraceLog?.Invoke(string.Format("    processsName={0} CpuUsage={1} processorCount={2}measureTimeBetweenFetch={3} Excluded because usage is 0",
                                    key, CpuUsageBetweenInterval[key], ProcessorCount, measureTimeBetweenFetch));
                                continue;
                            }
                            else
                            {
                                TraceLog?.Invoke(string.Format("    processsName={0} CpuUsage={1} processorCount={2} measureTimeBetweenFetch={3}",
                                    key, CpuUsageBetweenInterval[key], ProcessorCount, measureTimeBetweenFetch));
                            }
                            // Insertion into a list kept in descending order. Example: with values
                            // [5, 3, 1] and a new value 4, i=0 fails (5 < 4 is false) and i=1
                            // inserts, giving [5, 4, 3, 1]; a value equal to an entry goes after
                            // it.
                            for (int i = 0; i < this.listTopNumber; i++)
                            {
                                // Reaching the end of a shorter list appends; if the list is full
                                // and the value is no larger than every entry, the loop ends
                                // without adding.
                                if (cpuTopList.Count == 0 || i >= cpuTopList.Count)
                                {
                                    cpuTopList.Add(key);
                                    break;
                                }
                                if (CpuUsageBetweenInterval[cpuTopList[i]] < CpuUsageBetweenInterval[key])
                                { // 現在値より大きい
                                    cpuTopList.Insert(i, key);
                                    break;
                                }
                            }

                            // An insertion into a full list pushes the smallest entry to position
                            // listTopNumber, which is removed here.
                            if (cpuTopList.Count > this.listTopNumber)
                            { // 11件以上なら末尾を削除
                                cpuTopList.RemoveAt(this.listTopNumber);
                            }
                            totalCpuUsage += CpuUsageBetweenInterval[key];
                        }
                        catch (Exception ex)
                        {
                            if (ex is KeyNotFoundException knfe)
                            {
                                Message?.Invoke(string.Format("  KeyNotFoundException occurred during top aggregation of CPU usage. key is [{0}] . CpuUsageBetweenInterval contains Key [{1}] count [{2}]", key, CpuUsageBetweenInterval.ContainsKey(key), CpuUsageBetweenInterval.Count));
                            }
                            else
                            {
                                Message?.Invoke(string.Format("  Exception occurred during top aggregation of CPU usage. key is [{0}] . CpuUsageBetweenInterval contains Key [{1}] count [{2}]", key, CpuUsageBetweenInterval.ContainsKey(key), CpuUsageBetweenInterval.Count));
                            }
                            // Ends the enumeration with no records at all; the finally block still
                            // clears the period.
                            yield break;
                        }
                    }

                    #endregion

                    #region メモリリストを作る

                    double totalMemory = 0;
                    var memoryTopList = new List<String>(); // 返却用
                    TraceLog?.Invoke(string.Format("  memory list full view.  keys count={0}", MemoryUsageBetweenInterval.Keys.Count));
                    // Same descending insertion as the CPU list, but names whose summed working
                    // set is 0 are not skipped.
                    foreach (var key in MemoryUsageBetweenInterval.Keys)
                    {
                        try
                        {
                            // 計測値を上から順に並べる
                            for (int i = 0; i < this.listTopNumber; i++)
                            {
                                if (memoryTopList.Count == 0 || i >= memoryTopList.Count)
                                {
                                    memoryTopList.Add(key);
                                    break;
                                }
                                if (MemoryUsageBetweenInterval[memoryTopList[i]] < MemoryUsageBetweenInterval[key])
                                { // 現在値より大きい
                                    memoryTopList.Insert(i, key);
                                    break;
                                }
                            }
                            TraceLog?.Invoke(string.Format("    processsName={0} memoryUsage={1} measureCount={2}",
                                key, MemoryUsageBetweenInterval[key], MeasureCountBetweenInterval));

                            if (memoryTopList.Count > this.listTopNumber)
                            { // 11件以上なら末尾を削除
                                memoryTopList.RemoveAt(this.listTopNumber);
                            }

                            // Sum of the summed bytes of all names; it is only traced.
                            totalMemory += MemoryUsageBetweenInterval[key]; // 総Memoryを集計する
                        }
                        catch (Exception ex)
                        {
                            if (ex is KeyNotFoundException knfe)
                            {
                                Message?.Invoke(string.Format("  KeyNotFoundException occurred during top aggregation of memory usage. key is [{0}]. MemoryUsageBetweenInterval contains Key [{1}] count [{2}]", key, MemoryUsageBetweenInterval.ContainsKey(key), MemoryUsageBetweenInterval.Count));

                            }
                            else
                            {
                                Message?.Invoke(string.Format("  Exception occurred during top aggregation of memory usage. key is [{0}]. MemoryUsageBetweenInterval contains Key [{1}] count [{2}]", key, MemoryUsageBetweenInterval.ContainsKey(key), MemoryUsageBetweenInterval.Count));
                            }
                            // As with the CPU list, an error ends the enumeration and the finally
                            // still resets the period.
                            yield break;
                        }
                    }
                    #endregion

                    #region 全体CPU使用率
                    // One system-wide rate is shared by every CPU record of this list.
                    long totalCpuUsageRate = 0;

                    // Reads the counter average since its previous NextValue, which was Start's
                    // priming call or the previous list.
                    GetTotalUseCpu();

                    // 計測間隔中の全体CPU使用率
                    totalCpuUsageRate = CheckPercent(totalCpuValue);

                    // CheckPercent turns a reading such as 0.3 into 1, so light load is not shown
                    // as 0.
                    TraceLog?.Invoke(string.Format("  cpu topList count={0}", cpuTopList.Count));
                    TraceLog?.Invoke(string.Format("    total CpuUsageRate={0} CpuUsage(user process)={1} processorCount={2} interval={3}  measureCountBetweenInterval={4} measureTimeBetweenFetch={5}",
                       totalCpuUsageRate, totalCpuUsage, ProcessorCount, this.interval,
                       this.MeasureCountBetweenInterval, measureTimeBetweenFetch));

                    #endregion

                    #region 送信用リスト

                    TraceLog?.Invoke(string.Format("    send policy - CPU TOP10"));

                    // Yields at most listTopNumber records in descending CPU order.
                    foreach (var key in cpuTopList)
                    {
                        try
                        {
                            // Example: 30 CPU seconds on 4 processors over 60 seconds is 30 / 240
                            // * 100 = 12.5; this trace rounds up to 13 while the record below
                            // truncates to 12.
                            TraceLog?.Invoke(string.Format("      type={0} fetchTime={1} processName={2} processModuleFileName={3} cpuUsageRate={4} totalCpuUsageRate={5} totalCpuUsageRate={6}",
                                LOAD_CPU, fetchTime, key, ProcessModuleFileName[key], (long)Math.Ceiling((CpuUsageBetweenInterval[key] / (ProcessorCount * measureTimeBetweenFetch)) * 100), totalCpuUsageRate, totalCpuUsageRate));
                        }
                        catch (Exception ex)
                        {
                            if (ex is KeyNotFoundException knfe)
                            {
                                Message?.Invoke(string.Format("  KeyNotFoundException occurred during top List of CPU. key is [{0}]. ProcessModuleFileName contains Key [{1}] count [{2}], CpuUsageBetweenInterval Contains Key[{3}] count[{4}]", key, ProcessModuleFileName.ContainsKey(key), ProcessModuleFileName.Count, CpuUsageBetweenInterval.ContainsKey(key), CpuUsageBetweenInterval.Count));
                            }
                            else
                            {
                                Message?.Invoke(string.Format("  Exception occurred during top List of CPU usage ex={0} stacktrace={1}",
                                                    ex.Message, ex.StackTrace));
                            }

                            // An error here ends the enumeration after the records already
                            // yielded.
                            yield break;
                        }

                        // Each yield suspends the method with measureLock still held until the
                        // caller asks for the next item.
                        yield return new ClientLoadInfo(
                            LOAD_CPU,
                            fetchTime,
                            key,
                            ProcessModuleFileName[key],
                            (long)((CpuUsageBetweenInterval[key] / (ProcessorCount * measureTimeBetweenFetch)) * 100),
                            totalCpuUsageRate,
                            totalCpuUsageRate);
                    }

                    #endregion
                #endregion CPU

                #region メモリ

                    // Average used system memory in megabytes. Example: samples of 4,000,000 KB
                    // and 4,200,000 KB give 8,200,000 / 1024 / 2 = 4003.9, rounded up to 4004.
                    long totalMemoryUsage = (long)Math.Ceiling(TotalMemoryUsageBetweenInterval / 1024.0 / MeasureCountBetweenInterval);
                    TraceLog?.Invoke(string.Format("  memory TopList count={0}", memoryTopList.Count));

                    TraceLog?.Invoke(string.Format("    totalMemoryUsageRate={0} TotalMemoryUsageBetweenInterval={1} totalMemoryUsage(user process)={2} measureCountBetweenInterval={3} ",
                   totalMemoryUsage, TotalMemoryUsageBetweenInterval, totalMemory, MeasureCountBetweenInterval));

                    TraceLog?.Invoke(string.Format("    send policy - Memory TOP10"));

                    // With no sample since the last clear, the count is 0 and both maps are empty,
                    // so this loop and the CPU loop do not run.
                    foreach (var key in memoryTopList)
                    {
                        try
                        {
                            // Integer division: two samples of 209,715,200 bytes give 419,430,400
                            // / 1024 / 1024 = 400, then / 2 = 200 MB, with any remainder dropped
                            // at each step.
                            TraceLog?.Invoke(string.Format("      type={0} fetchTime={1} processName={2} processModuleFileName={3} memoryUsage={4} totalMemoryUsage={5} totalMemoryUsage={6}",
                                   LOAD_MEMORY, fetchTime, key, ProcessModuleFileName[key],
                                   (MemoryUsageBetweenInterval[key] / 1024 / 1024 / MeasureCountBetweenInterval),
                                   totalMemoryUsage, totalMemoryUsage));
                        }
                        catch (Exception ex)
                        {
                            if (ex is KeyNotFoundException knfe)
                            {
                                Message?.Invoke(string.Format("  KeyNotFoundException  occurred during top List of Memory usage. key is [{0}]. ProcessModuleFileName contains Key [{1}] count [{2}], MemoryUsageBetweenInterval Contains Key[{3}] count[{4}]", key, ProcessModuleFileName.ContainsKey(key), ProcessModuleFileName.Count, MemoryUsageBetweenInterval.ContainsKey(key), MemoryUsageBetweenInterval.Count));

                            }
                            else
                            {
                                Message?.Invoke(string.Format("  Exception occurred during top List of Memory usage ex={0} stacktrace={1}",
                                                  ex.Message, ex.StackTrace));
                            }

                            yield break;
                        }

                        yield return new ClientLoadInfo(
                            LOAD_MEMORY,
                            fetchTime,
                            key,
                            ProcessModuleFileName[key],
                            MemoryUsageBetweenInterval[key] / 1024 / 1024 / MeasureCountBetweenInterval,
                            totalMemoryUsage, totalMemoryUsage);
                    }
                #endregion メモリ

                    #region 送信用

                    // The network record is always yielded last and only once, if the lists above
                    // ended without error.
                    TraceLog?.Invoke(string.Format("  GetClientLoadList Network"));
                    TraceLog?.Invoke(string.Format("    netWork Send={0}", TcpSendData));
                    TraceLog?.Invoke(string.Format("    netWork Rcev={0}", TcpRcevData));
                    TraceLog?.Invoke(string.Format("    send policy - network info"));
                    TraceLog?.Invoke(string.Format("      type={0} fetchTime={1} blank blank blank tcpSendData={2} tcpRcevData={3}",
                        LOAD_NETWORK, fetchTime, TcpSendData, TcpRcevData));

                    // Carries no process name, path or value; the byte counts are those added
                    // since the last clear.
                    yield return new ClientLoadInfo(
                        LOAD_NETWORK,
                        fetchTime,
                        "", "",
                        0,
                        TcpSendData,
                        TcpRcevData);

                    #endregion 送信用
                }
                finally
                {
                    // 計測情報をクリアする
                    MeasureInfoClear();
                    // Runs when enumeration ends, breaks or is disposed, so each list starts a new
                    // period.
                    TraceLog?.Invoke(string.Format("GetClientLoadList end"));
                }
            }
            // The enumeration ends here; the finally block above has already cleared the period
            // and released the lock.
            yield break;
        }

        /// <summary>
        /// 計測間隔変更
        /// </summary>
        public void ChangeInterval(int interval)
        {
            // Values under 60 are ignored without any message.
            if (interval >= 60)
            {
                Message?.Invoke(string.Format("  change interval {0} => {1}", this.interval, interval));
                this.interval = interval;
            }
        }

        /// <summary>
        /// 計測タイプ変更
        /// </summary>
        public void ChangeMeasureType(byte measureType)
        {
            // The new type is stored before Start and Stop, so IsSetupMonitoring sees it.
            Message?.Invoke(string.Format("  change measure type {0} => {1}", this.measureType, measureType));
            this.measureType = measureType;
            // Type 0 calls Start, which still needs CooperateWithServer and does nothing while a
            // thread runs; any other value calls Stop.
            if (this.measureType == 0)
            {
                Start();
                return;
            }
            Stop();
        }

        /// <summary>
        /// Callers must hold measureLock or run before the sampling thread starts, because the
        /// sampling thread writes these dictionaries. Network baselines, and the CPU baselines of
        /// the processes read in the last sample, are kept on purpose so the next period continues
        /// from the last reading; Start drops them.
        /// </summary>
        private void MeasureInfoClear()
        {
            // 前回取得完了時間
            LastFetchTime = System.DateTime.Now;

            // @の計測回数のクリア
            MeasureCountBetweenInterval = 0;

            // プロセスの開始時点のCPU時間・前回➀の時点のCPU時間・前回➀の時間
            // Kept for the processes read in the last sample, so the next period's first sample
            // adds the CPU used since that reading, as the rate divides by the whole span between
            // fetches; dropped for the others, so a process ID given to a new process starts afresh.
            DateTime lastSampleTime = LastMonitorTime.Count == 0 ? new DateTime(0) : LastMonitorTime.Values.Max();
            // ToList copies the keys, because entries are removed while looping. Example: ID 100
            // read in the latest sample is kept; ID 200, last read a sample earlier, is removed
            // with its baselines.
            foreach (var key in StartTotalProcTime.Keys.ToList())
            {
                // Each sample stamps every process it reads with the same time, so equality with
                // the maximum identifies the latest sample.
                if (!LastMonitorTime.ContainsKey(key) || LastMonitorTime[key] != lastSampleTime)
                {
                    StartTotalProcTime.Remove(key);
                    OldTotalProcTime.Remove(key);
                    LastMonitorTime.Remove(key);
                }
            }

            // プロセスの@計測期間の秒数
            MeasurementTimeBetweenInterval.Clear();

            // CPUプロセスの@計測期間の使用量
            CpuUsageBetweenInterval.Clear();

            // メモリプロセスの@計測期間の使用量
            MemoryUsageBetweenInterval.Clear();

            // プロセス名
            ProcessName.Clear();

            // フルパスのファイル名
            ProcessModuleFileName.Clear();

            // ネットワーク受信量
            TcpRcevData = 0;

            // ネットワーク送信量
            TcpSendData = 0;

            // Process names and paths are cleared above, and the next sample fills them again.
            TotalMemoryUsageBetweenInterval = 0;
            Message?.Invoke(string.Format("  measure information cleaerd"));
        }

        /// <summary>
        /// パーセント値の調整
        /// </summary>
        private long CheckPercent(float percent)
        {
            // Converts a float percentage to a whole number for the records.
            long result = 0;

            // Only values strictly between 0 and 1 are raised to 1; 0 stays 0.
            if (percent > 0 && percent < 1)
            {
                result = 1;
            }
            else
            {
                // Convert.ToInt64 rounds to the nearest integer and sends halves to the even one,
                // so 42.5 gives 42 and 43.5 gives 44.
                result = Convert.ToInt64(percent);
            }

            return result;
        }

        /// <summary>
        /// 計測間隔中の全体メモリ使用量（ＫＢ）
        /// </summary>
        private long GetTotalUseMemory()
        {
            // Both stay 0 when the query fails, so the method then returns 0.
            ulong totalVisibelMemorySize = 0;
            ulong freePhysicalMemory = 0;

            // 合計メモリ量を取得する
            try
            {
                // Win32_OperatingSystem reports both values in kilobytes, so the result is used
                // memory in KB.
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_OperatingSystem"))
                {
                    foreach (ManagementObject obj in searcher.Get())
                    {
                        // The loop takes the values of every returned row, so the last row wins.
                        if (obj.GetPropertyValue("TotalVisibleMemorySize") != null)
                        {
                            totalVisibelMemorySize = (UInt64)obj.GetPropertyValue("TotalVisibleMemorySize");
                        }
                        if (obj.GetPropertyValue("FreePhysicalMemory") != null)
                        {
                            freePhysicalMemory = (UInt64)obj.GetPropertyValue("FreePhysicalMemory");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                TraceLog?.Invoke(string.Format("GetTotalUseMemory ex={0} stacktrace={1}", ex.Message, ex.StackTrace));
            }
            TraceLog?.Invoke(string.Format("GetTotalUseMemory total={0} free={1} use={2}", totalVisibelMemorySize, freePhysicalMemory, totalVisibelMemorySize - freePhysicalMemory));

            // Used memory is total visible memory minus free physical memory. Example: 8,000,000
            // KB total and 3,000,000 KB free gives 5,000,000 KB.
            return (long)(totalVisibelMemorySize - freePhysicalMemory);
        }
        /// <summary>
        /// 計測間隔中の全体CPU使用率
        /// </summary>
        private void GetTotalUseCpu()
        {
            // Reset first, so a missing counter or a failed read leaves 0 instead of the previous
            // reading.
            totalCpuValue = 0;
            try
            {
                if (TotalCpuMonitor != null)
                {
                    // Also serves as the next baseline, because the counter averages from one
                    // NextValue call to the next.
                    totalCpuValue = TotalCpuMonitor.NextValue();
                }
            }
            catch (Exception ex)
            {
                Message?.Invoke(string.Format("  Exception Performance Counter Next Value. ex={0} stacktrace={1}",
                                              ex.Message, ex.StackTrace));
            }
        }
        #endregion

    }
}
