/*
 * Watches the Windows System event log for the configured boot and end event ids and reports new
 * occurrences as PowerOnOffInfo entries. SetParameter must supply the last-checked getter and
 * checked setter before Start. Start initializes storage, checks the policy and, if monitoring is
 * enabled, starts a timer that runs GetPowerOnOffProc every 30 minutes on a new background thread.
 * Each run collects records created after the last-checked time up to now. It may add a synthetic
 * end entry when a new day has begun with no end event, passes the entries to Detected in time
 * order, and then stores the run time through the setter. Stop disposes the timer and stops
 * storage.
 */
using ADMonitorPlugIn;
using ADMonitorPlugIn.SpecificInterface;

using AutoDaily.StorageManager;
using TalviRia.StorageManager;

using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics.Eventing.Reader;
using System.Linq;
using System.Threading;

using adjson;

namespace TalviRia.Monitor
{
    [ExportMonitorPlugIn]
    [ExportMonitorDelete]
    [ExportStorageMonitor( MonitoringId.PowerOnOff, typeof( PowerOnOffInfo ) )]
    [ExportPowerOnOff]
    [MonitoringId( MonitoringId.PowerOnOff )]
    [PartCreationPolicy( CreationPolicy.Shared )]
    public class PowerOnOffManager
        : BaseStorageMonitor<PowerOnOffStorageManager, PowerOnOffInfo>
        , IMonitorPlugIn
        , IMonitorDelete
        , IPowerOnOff
        , IPartImportsSatisfiedNotification
    
    {
        /// <summary>
        /// Created once by Start. While it is non-null, Start creates no second timer, and Stop has
        /// a timer to dispose.
        /// </summary>
        private Timer timer = null;
        /// <summary>
        /// Supplies the priority of each run's thread and the Wait call made after every event
        /// record; a run reads the field at each Wait.
        /// </summary>
        private MonitoringPriority monitoringPriority = MonitoringPriority.Normal;

        /// <summary>
        /// Read at the start of each run as the exclusive lower bound of the event time window; it
        /// is set only through SetParameter.
        /// </summary>
        private Func<DateTime> LastCheckedDateTime { get; set; }
        /// <summary>
        /// Called at the end of each run with that run's upper bound time, so the next run begins
        /// where this one stopped.
        /// </summary>
        private Action<DateTime> CheckedDateTime { get; set; }

        [Import( "Message", typeof( Action<string> ) )] private Action<string> Message { get; set; }
        [Import( "PerformanceLog", typeof( Action<string> ) )] private Action<string> PerformanceLog { get; set; }
        [Import( "TraceLog", typeof( Action<string> ) )] private Action<string> TraceLog { get; set; }
		/// <summary>
		/// Monitoring runs only when this is true and the policy value s0168 is 1.
		/// </summary>
		[Import( "CooperateWithServer", typeof( bool ) )] private bool CooperateWithServer { get; set; } = false;
		[Import( "PolicyInfo", typeof( Func<PolicyInfo> ) )] private Func<PolicyInfo> PolicyInfo { get; set; }

        private readonly int BOOT_ID = 6005;
        private readonly int END_ID = 6006;

        /// <summary>
        /// Replaces BOOT_ID when the reported OS major version is 10 or higher. Records matching
        /// the chosen boot id become Type 1; all others become Type 2.
        /// </summary>
        private readonly int BOOT_ID_FOR_WIN10 = 18;

        public PowerOnOffManager()
        {
        }

        /// <summary>
        /// Called by MEF after the imports are set. It fails early when PolicyInfo or Message is
        /// missing, since both are later called without null checks.
        /// </summary>
        public void OnImportsSatisfied()
        {
            if( this.PolicyInfo == null
                || this.Message == null )
            {
                throw new NotImplementedException( "Injection Parameter is not set" );
            }
        }

        public void SetParameter(
            Func<DateTime> lastCheckedDateTime
            , Action<DateTime> checkedDateTime
        )
        {
            this.LastCheckedDateTime = lastCheckedDateTime;
            this.CheckedDateTime = checkedDateTime;
        }

        /// <summary>
        /// Throws when SetParameter has not been called, so Start and Stop both need it first. The
        /// policy getter is called on each check while CooperateWithServer is true.
        /// </summary>
        protected override bool IsSetupMonitoring()
        {
            if( this.LastCheckedDateTime == null
                || this.CheckedDateTime == null )
            {
                throw new NotImplementedException( "Parameter is not set" );
            }

            if( this.CooperateWithServer && this.PolicyInfo().s0168 == 1 )
            {
                return true;
            }

            return false;
        }

        public void Start()
        {
            // Storage is initialized on every Start, even when the policy turns monitoring off and
            // the method returns early.
            this.InitializeStorage( this.Message );

            if( !this.IsSetupMonitoring() )
            {
                return;
            }

            // A repeated Start while a timer exists returns here, so at most one timer is created.
            if( this.timer != null )
            {
                return;
            }

            this.StartStorage();

            // A due time of 0 runs the first check at once, and a period of 30 * 60 * 1000 =
            // 1,800,000 ms repeats it every 30 minutes. Each tick starts its own background
            // thread, so a run that lasts longer than the interval can overlap the next one.
            this.timer = new Timer(
                ( object state ) =>
                {
                    new Thread( GetPowerOnOffProc )
                    {
                        IsBackground = true,
                        Priority = this.monitoringPriority.GetThreadPriority()
                    }.Start();
                }/*処理*/
                , null/*状態オブジェクト*/
                , 0/*開始する時間*/
                , 30 * 60 * 1000/*間隔*/
            );
        }

        private void GetPowerOnOffProc()
        {
            DateTime t_StartDateTime = DateTime.Now;

            var t_PerformanceStr = "PowerOnOff monitor :\t\t"
                + t_StartDateTime.ToString( "HH:mm:ss.fff" ) + "\t";

            int t_BootID = Environment.OSVersion.Version.Major >= 10 ?
                this.BOOT_ID_FOR_WIN10 : this.BOOT_ID;

            int t_EndID = this.END_ID;

            // Without a getter the window starts at tick 0, so every matching record up to now is
            // taken.
            DateTime t_LastCheckedDateTime
                = this.LastCheckedDateTime != null ?
                    this.LastCheckedDateTime() : new DateTime( 0 );

            DateTime t_NowDateTime = DateTime.Now;

            // True when the last check fell on an earlier calendar day than now. For example, a
            // last check yesterday at 23:50 and a run today at 00:20 gives true, which enables the
            // end-entry recovery below.
            bool t_IsSameDate = t_LastCheckedDateTime.Date < t_NowDateTime.Date;

            List<PowerOnOffInfo> t_FilteredInfos
                = new List<PowerOnOffInfo>();

            //指定したパス用にEventLogReaderを作成する。
            string t_Query = string.Format(
                "<QueryList>" +
                "<Query Id=\"0\" Path=\"System\">" +
                "<Select Path=\"System\">*[System[(EventID={0} or EventID={1})]]</Select>" +
                "</Query>" +
                "</QueryList>", t_BootID, t_EndID );

            EventLogReader t_EventReader = new EventLogReader(
                new EventLogQuery(
                    //パス名 (ログ名でもファイル名の位置でも可)
                    "System",

                    //ファイル名の場合はPathTypeをFilePathにする
                    PathType.LogName,

                    //オプションを追加する場合はクエリを指定する。
                    t_Query
                )
            );
            
            while( true )
            {
                //次のレコードを取得する
                EventRecord t_Record = t_EventReader.ReadEvent();

                //取得レコードがnullの場合、言い換えれば次のレコードがない場合はbreak

                if( t_Record == null )
                {
                    break;
                }

                // The window runs from the last-checked time, exclusive, to now, inclusive. A
                // record stamped exactly at the previous run's now was taken then and is skipped
                // here; records written after now are left for the next run.
                if( t_Record.TimeCreated != null
                    && t_LastCheckedDateTime < t_Record.TimeCreated
                    && t_Record.TimeCreated <= t_NowDateTime
                )
                {
                    t_FilteredInfos.Add(
                        new PowerOnOffInfo
                        {
                            OperationDateTime = t_Record.TimeCreated.Value,
                            Type = t_Record.Id == t_BootID ? 1 : 2
                        }
                    );
                }

                t_Record.Dispose();

                this.monitoringPriority.Wait();
            }
            t_EventReader.Dispose();


            // Sorting by time gives Detected the events in order and lets FindLastIndex below find
            // the right insertion point.
            t_FilteredInfos = t_FilteredInfos
                .OrderBy( ( PowerOnOffInfo i ) => i.OperationDateTime )
                .ToList();

            if( t_IsSameDate )
            {
                // When a new day began and the window holds no end record, the latest System log
                // record of any id from the start of the last-checked day up to midnight today is
                // used as the end time.
                if( !t_FilteredInfos.Exists( ( PowerOnOffInfo i ) => i.Type == 2 ) )
                {
                    List<PowerOnOffInfo> t_AllInfos
                        = new List<PowerOnOffInfo>();

                    //指定したパス用にEventLogReaderを作成する。
                    string t_TempQuery = "<QueryList>" +
                        "<Query Id=\"0\" Path=\"System\">" +
                        "<Select Path=\"System\">*</Select>" +
                        "</Query>" +
                        "</QueryList>";

                    EventLogReader t_TempEventReader = new EventLogReader(
                        new EventLogQuery(

                            //パス名 (ログ名でもファイル名の位置でも可)
                            "System",

                            //ファイル名の場合はPathTypeをFilePathにする
                            PathType.LogName,

                            //オプションを追加する場合はクエリを指定する。
                            t_TempQuery
                        )
                    );

                    while( true )
                    {
                        //次のレコードを取得する
                        EventRecord t_Record = t_TempEventReader.ReadEvent();

                        //取得レコードがnullの場合、言い換えれば次のレコードがない場合はbreak

                        if( t_Record == null )
                        {
                            break;
                        }

                        // This range differs from the first scan: it runs from midnight of the
                        // last-checked day, inclusive, to midnight today, exclusive, and covers
                        // every event id.
                        if( t_Record.TimeCreated != null
                            && t_LastCheckedDateTime.Date <= t_Record.TimeCreated
                            && t_Record.TimeCreated < t_NowDateTime.Date
                        )
                        {
                            t_AllInfos.Add(
                                new PowerOnOffInfo
                                {
                                    OperationDateTime = t_Record.TimeCreated.Value,
                                    Type = t_Record.Id == t_BootID ? 1 : 2
                                }
                            );
                        }

                        t_Record.Dispose();

                        this.monitoringPriority.Wait();
                    }
                    t_TempEventReader.Dispose();


                    t_AllInfos = t_AllInfos
                        .OrderBy( ( PowerOnOffInfo i ) => i.OperationDateTime )
                        .ToList();

                    // Tick 0 means no record was found, and then no synthetic entry is inserted.
                    DateTime t_LastOperationDateTime = new DateTime( 0 );

                    if( t_AllInfos.Count >= 1 )
                    {
                        t_LastOperationDateTime
                            = t_AllInfos[ t_AllInfos.Count - 1 ].OperationDateTime;
                    }

                    if( t_LastOperationDateTime != new DateTime( 0 ) )
                    {
                        // Example: the only entry is a boot at 08:00 today, and the latest record
                        // is yesterday at 23:40. No entry is at or before 23:40, so the index is
                        // -1 and the Type 2 entry goes to position 0, ahead of the boot. Otherwise
                        // it goes right after the last entry not later than it, which keeps the
                        // list sorted.
                        int t_Index = t_FilteredInfos.FindLastIndex(
                            ( PowerOnOffInfo i ) => i.OperationDateTime <= t_LastOperationDateTime
                        );

                        t_FilteredInfos.Insert(
                            t_Index == -1 ? 0 : t_Index + 1,
                            new PowerOnOffInfo
                            {
                                OperationDateTime = t_LastOperationDateTime,
                                Type = 2
                            }
                        );
                    }
                }
            }

            // Entries are reported one at a time, in list order, through the base class's
            // Detected.
            t_FilteredInfos.ForEach(
                ( PowerOnOffInfo i ) =>
                    this.Detected( i )
            );

            // Stored after all entries are reported, so the stored time advances only when the run
            // gets this far.
            this.CheckedDateTime?.Invoke( t_NowDateTime );

            // The timing line holds the start time, the end time and the elapsed span. Any
            // exception while logging, including a missing PerformanceLog import, is reported
            // through Message instead of ending the thread.
            try
            {
                DateTime t_EndDateTime = DateTime.Now;
                t_PerformanceStr += t_EndDateTime.ToString( "HH:mm:ss.fff" ) + "\t";
                var t_ProcessTimeSpan = t_EndDateTime - t_StartDateTime;

                t_PerformanceStr += t_ProcessTimeSpan.ToString();

                this.PerformanceLog( t_PerformanceStr );

            }
            catch( Exception e )
            {
                this.Message( e.Message );
                this.Message( e.StackTrace );
            }
        }

        public void Stop()
        {
            // When no timer runs and the policy is off, Start never created one, so there is
            // nothing to stop; a timer that runs is stopped even when the policy was turned off
            // after Start.
            if( this.timer == null && !this.IsSetupMonitoring() )
            {
                return;
            }

            if( this.timer != null )
            {
                this.timer.Dispose();
                this.timer = null;
            }

            this.StopStorage();
        }

        /// <summary>
        /// A run already in progress uses the new value at its next Wait, but its thread priority
        /// stays as it was when the thread started.
        /// </summary>
        public void SetMonitoringPriority( MonitoringPriority priority )
        {
            this.monitoringPriority = priority;
        }
    }
}
