/*
 * Sends the due reports automatically on a background loop. Start launches a long-running task
 * that calls SendReports at once and then every minute until Stop sets the stop event, and Stop
 * waits for that loop to end. SendReports asks IsReportDue about each report type and sends the
 * due ones one after another through MailSendWrapper. It then saves the check time in
 * PrevDayMailSendTime, which IsReportDue compares against on the next pass.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using AutoDailyDevKit;
using AutoDailyStorage;

namespace AutoDaily {
    /// <summary>
    /// 非同期実行するタスクを管理するクラス。
    /// </summary>
    public class Tasks {
        // singleton
        private static Tasks instance;

        // タスク
        private Task task;

        // 送信時刻を確認する間隔 (ミリ秒)
        private static readonly int CHECK_INTERVAL = 60 * 1000;

        // Stop で立て、確認の待ちを終わらせる
        private readonly ManualResetEvent stopEvent = new ManualResetEvent(false);

        /// <summary>
        /// 送信を知らせる起動画面 (MainWindowVM が Start の前に渡す)
        /// </summary>
        public IMainVew View { get; set; }

        /// <summary>
        /// レポートの元データ (App が "StorageManager" として置いたもの)
        /// </summary>
        public IInfoReader InfoReader { get; set; }

        private Tasks() {
            task = null;
        }

        /// <summary>
        /// Creates the single instance on first access and returns that same instance afterwards.
        /// </summary>
        public static Tasks Instance {
            get {
                if (instance == null) {
                    instance = new Tasks();
                }
                return instance;
            }
        }

        /// <summary>
        /// Stop まで、送信時刻を過ぎたレポートを 1 分ごとに送信する。
        /// </summary>
        public void Start() {
            // Clearing the event lets a Start after Stop run its loop instead of ending at once.
            stopEvent.Reset();
            task = Task.Factory.StartNew(() => {
                do {
                    // The first check runs immediately. WaitOne returns true only after Stop sets
                    // the event, which ends the loop; otherwise it times out after one minute.
                    SendReports(DateTime.Now);
                } while (!stopEvent.WaitOne(CHECK_INTERVAL));
            }, TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// 送信時刻を過ぎた日報・週報・月報を送信し、送信したら前回メール送信時刻を保存する。
        /// </summary>
        private void SendReports(DateTime now) {
            try {
                var user = GlobalSettings.User;
                // This flag is set once any report is due, even if that send later fails, so the
                // balloon shows once per pass and the send time is saved.
                var sent = false;
                foreach (EnumReportType type in Enum.GetValues(typeof(EnumReportType))) {
                    DateTime target;
                    if (!IsReportDue(user, type, now, out target)) {
                        continue;
                    }
                    if (!sent) {
                        View?.ShowBalloonTip();
                        sent = true;
                    }
                    // 件名とコメントは「今すぐ送信」と同じく作る
                    var done = new ManualResetEvent(false);
                    var success = false;
                    // When SendAsync returns true, this thread blocks on done until the callback
                    // runs, so reports are sent one at a time. When it returns false, success
                    // stays false and the failure notice below applies.
                    if (MailSendWrapper.SendAsync(new SendReportInfo() {
                        Type = type,
                        Target = target,
                        PrevSendTime = user.PrevDayMailSendTime,
                        Subject = CommonFunc.ReplaceTitleTemplate(user.TitleTemplate[(int)type], target),
                        Comment = user.Comment ?? "",
                        AttachedFileContent = "",
                    }, InfoReader, new SmtpInfoCreator(), result => { success = result; done.Set(); })) {
                        done.WaitOne();
                    }
                    // 失敗は、その種類の「次回から表示しない」がなければ画面に知らせる
                    if (!success && !user.NoShowDialogBoxAnymore[(int)type]) {
                        View?.ShowMailSubmitFailed(type);
                    }
                }
                if (sent) {
                    // Every due type in this pass was checked against the old PrevDayMailSendTime.
                    // Saving now afterwards keeps those same periods from being due on the next
                    // minute's check.
                    user.PrevDayMailSendTime = now;
                    CommonFunc.WriteUserSettings(user);
                }
            }
            catch (Exception ex) {
                // An exception ends only the current pass, and the loop still calls again a minute
                // later.
                AutoDailyLogger.Log.Error("SendReports error", ex);
            }
        }

        /// <summary>
        /// 前回メール送信時刻のあとに type のレポートの期間が終わっていれば true と、その期間の日 target。
        /// 送信時刻は OVER_DAY では毎日 0 時 (対象は前日)、SPECIFIED_TIME では毎日 SpecificHour:SpecificMinute (対象は当日)。
        /// 週報 (日曜から) と月報は、直近の送信時刻までに始まった週・月の前の期間が対象。
        /// </summary>
        public static bool IsReportDue(UserSettings user, EnumReportType type, DateTime now, out DateTime target) {
            // Example with SPECIFIED_TIME at 18:30 and now at Wednesday 10:00: today's 18:30 is
            // still ahead, so sendTime becomes Tuesday 18:30. Daily gets periodEnd Tuesday 18:30
            // and target Tuesday. Weekly uses Tuesday's DayOfWeek, 2, so periodEnd is Sunday 0:00
            // and target is Saturday. Monthly takes periodEnd as the 1st of Tuesday's month, so
            // target is the last day of the month before.
            var sendTime = now.Date;
            if (user.SubmitTimeType == EnumSubmitTimeType.SPECIFIED_TIME) {
                sendTime = sendTime.AddHours(user.SpecificHour).AddMinutes(user.SpecificMinute);
                if (sendTime > now) {
                    sendTime = sendTime.AddDays(-1);
                }
            }
            // 対象期間の次の期間の始まり
            DateTime periodEnd;
            if (type == EnumReportType.DAILY) {
                periodEnd = sendTime;
                // When the type is not SPECIFIED_TIME, sendTime is today's midnight, so the
                // finished day and the target are both yesterday.
                target = user.SubmitTimeType == EnumSubmitTimeType.SPECIFIED_TIME ? sendTime.Date : sendTime.AddDays(-1);
            }
            else if (type == EnumReportType.WEEKLY) {
                periodEnd = sendTime.Date.AddDays(-(int)sendTime.DayOfWeek);
                target = periodEnd.AddDays(-1);
            }
            else {
                periodEnd = new DateTime(sendTime.Year, sendTime.Month, 1);
                target = periodEnd.AddDays(-1);
            }
            // A report is due only if its type is enabled and its period ended after the last
            // saved send time. If PrevDayMailSendTime is at or after periodEnd, the report was
            // already sent.
            return user.SubmitReport[(int)type] && periodEnd > user.PrevDayMailSendTime;
        }

        /// <summary>
        /// タスクの処理の終了を待って破棄する。
        /// </summary>
        public void Stop() {
            // This does nothing when Start was never called or when Stop already ran.
            if (task != null) {
                stopEvent.Set();
                // Blocks until the current pass finishes, including a mail that is still being
                // sent.
                task.Wait();
                task = null;
            }
        }
    }
}
