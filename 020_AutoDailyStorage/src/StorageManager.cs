using System;
using System.Collections.Generic;
using System.Globalization;
using TalviRia;

namespace AutoDailyStorage
{
    /// <summary>
    /// レポート情報の保存と読み込み。
    /// ソフト操作情報 (アプリケーション使用) は設定フォルダの SoftOperationLog.sqlite に保存し、
    /// 日・週・月の作業時間情報はそこから求める。印刷ログは PrinterLogReader から読む。
    /// 1 件のエントリは、AccessTime の 1 分間そのアプリケーション (Name) を使用したことを表す。
    /// 同じ分のエントリは何件あっても 1 分と数える。
    /// </summary>
    public class StorageManager : IInfoReader, IManagerOperation
    {
        private const string TableName = "SoftOperationLog";
        private const string Columns = "accessTime, operationDetail, name, version, exeName, hash, path, description, productName";

        private readonly object _LockObj = new object();
        private readonly string _ConnectionString;

        public Action<string> Message { get; set; }

        public IPrinterLogReader PrinterLogReader { get; set; }

        public StorageManager(string settingFolderPath)
        {
            // settingFolderPath must end with a separator since it is joined by concatenation:
            // C:\Settings\ gives C:\Settings\SoftOperationLog.sqlite.
            _ConnectionString = $"Data Source={settingFolderPath}{TableName}.sqlite;";
            DatabaseManager.CreateTable(_ConnectionString, TableName,
                $"CREATE TABLE {TableName}(accessTime DATETIME NOT NULL, operationDetail TEXT, name TEXT, version TEXT, exeName TEXT, hash TEXT, path TEXT, description TEXT, productName TEXT)");
        }

        public void AddSoftOperationInfo(SoftOperationInfo info)
        {
            // Every read and write of this instance goes through _LockObj, one database call at a
            // time.
            lock (_LockObj)
            {
                // Times are stored as text in DATE_TIME_SQLITE_FORMAT; the range queries compare
                // these strings, so the format must sort in time order.
                if (!DatabaseManager.ExecuteNonQuery(_ConnectionString, $"INSERT INTO {TableName}({Columns}) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8)",
                    ToText(info.AccessTime), info.OperationDetail, info.Name, info.Version, info.ExeName, info.Hash, info.Path, info.Description, info.ProductName))
                {
                    // A failed insert throws, while reads report failure by returning 1.
                    throw new Exception("ログ情報追加エラー");
                }
            }
        }

        /// <summary>
        /// 最新エントリの日から daysBefore 日以上前の日のエントリを削除する
        /// </summary>
        public void RemoveSoftOperationInfo(int daysBefore)
        {
            lock (_LockObj)
            {
                // Latest entry on the 10th with daysBefore 3 deletes the 7th and earlier;
                // daysBefore 0 deletes every entry. On an empty table MAX is NULL and nothing is
                // deleted.
                DatabaseManager.ExecuteNonQuery(_ConnectionString, $"DELETE FROM {TableName} WHERE DATE(accessTime) <= DATE((SELECT MAX(accessTime) FROM {TableName}), @p0)",
                    (-daysBefore) + " days");
            }
        }

        /// <summary>
        /// maxItemNum が負なら全件
        /// </summary>
        public IEnumerable<SoftOperationInfo> GetSoftOperationInfoList(int maxItemNum)
        {
            // SQLite treats a negative LIMIT as no limit. rowid orders entries with the same time,
            // latest insert first.
            return Read("ORDER BY accessTime DESC, rowid DESC LIMIT @p0", maxItemNum);
        }

        /// <summary>
        /// 最新エントリの日を含む saveDays 日間で最も古いエントリの日時。エントリがなければ既定値
        /// </summary>
        public DateTime GetLastRetentionDateOfSoftOperation(int saveDays)
        {
            // saveDays 3 with the latest entry on the 10th keeps the 8th to the 10th and returns
            // the earliest entry among them.
            var infos = Read($"WHERE DATE(accessTime) > DATE((SELECT MAX(accessTime) FROM {TableName}), @p0) ORDER BY accessTime LIMIT 1", (-saveDays) + " days");
            return infos.Count == 0 ? new DateTime() : infos[0].AccessTime;
        }

        public int GetDailyInfo(DateTime dateTime, out DailyInfo dailyInfo)
        {
            List<WorkInfo> days;
            List<WindowWorkInfo> windows;
            int sum;
            var series = new List<WindowWorkInfoEx>();
            // Starts at midnight of that day; days always has one entry, so days[0] below exists.
            var result = ReadWork(dateTime.Date, 1, out days, out windows, out sum, series);
            dailyInfo = result == 0 ? new DailyInfo { WorkInfo = days[0], WindowWorkInfoList = windows, WindowWorkInfoExList = series } : null;
            return result;
        }

        public int GetWeeklyInfo(DateTime dateTime, out WeeklyInfo weeklyInfo)
        {
            List<WorkInfo> days;
            List<WindowWorkInfo> windows;
            int sum;
            // Weeks run Sunday to Saturday.
            var result = ReadWork(WeekStart(dateTime), 7, out days, out windows, out sum);
            weeklyInfo = result == 0 ? new WeeklyInfo { WorkInfoList = days, WindowWorkInfoList = windows, SumOfManipulationTime = sum } : null;
            return result;
        }

        public int GetMonthlyInfo(DateTime dateTime, out MonthlyInfo monthlyInfo)
        {
            List<WorkInfo> days;
            List<WindowWorkInfo> windows;
            int sum;
            // 28 to 31 days, depending on the month.
            var result = ReadWork(MonthStart(dateTime), DateTime.DaysInMonth(dateTime.Year, dateTime.Month), out days, out windows, out sum);
            monthlyInfo = result == 0 ? new MonthlyInfo { WorkInfoList = days, WindowWorkInfoList = windows, SumOfManipulationTime = sum } : null;
            return result;
        }

        public int GetDailyPrinterLogInfo(DateTime dateTime, out PrinterLogInfo printerLogInfo)
        {
            // end is exclusive: midnight of the next day.
            return ReadPrinterLog(dateTime.Date, dateTime.Date.AddDays(1), out printerLogInfo);
        }

        public int GetWeeklyPrinterLogInfo(DateTime dateTime, out PrinterLogInfo printerLogInfo)
        {
            return ReadPrinterLog(WeekStart(dateTime), WeekStart(dateTime).AddDays(7), out printerLogInfo);
        }

        public int GetMonthlyPrinterLogInfo(DateTime dateTime, out PrinterLogInfo printerLogInfo)
        {
            return ReadPrinterLog(MonthStart(dateTime), MonthStart(dateTime).AddMonths(1), out printerLogInfo);
        }

        private static DateTime WeekStart(DateTime dateTime)
        {
            // DayOfWeek counts Sunday as 0: Wednesday the 10th gives Sunday the 7th.
            return dateTime.Date.AddDays(-(int)dateTime.DayOfWeek);
        }

        private static DateTime MonthStart(DateTime dateTime)
        {
            return new DateTime(dateTime.Year, dateTime.Month, 1);
        }

        /// <summary>
        /// 読めたら 0、読めなければ 1 (printerLogInfo は null)
        /// </summary>
        private int ReadPrinterLog(DateTime start, DateTime end, out PrinterLogInfo printerLogInfo)
        {
            printerLogInfo = null;
            try
            {
                var list = new List<PrintOperationInfoEx>();
                // A missing PrinterLogReader throws here and comes back as 1 through the catch.
                PrinterLogReader.Read(start, end, list);
                printerLogInfo = new PrinterLogInfo { PrinterLogList = list };
                return 0;
            }
            catch (Exception e)
            {
                Message?.Invoke("StorageManager read error: " + e.ToString());
                return 1;
            }
        }

        /// <summary>
        /// start から dayNum 日間のエントリから、1 日 1 件の作業時間情報 (days) とアプリケーションごとの使用時間 (windows)、
        /// その合計 (sum) を求め、series があれば時系列のアプリケーション使用状況を加える。読めたら 0、読めなければ 1
        /// </summary>
        private int ReadWork(DateTime start, int dayNum, out List<WorkInfo> days, out List<WindowWorkInfo> windows, out int sum, List<WindowWorkInfoEx> series = null)
        {
            days = new List<WorkInfo>();
            windows = new List<WindowWorkInfo>();
            sum = 0;
            try
            {
                // End is exclusive. Entries come sorted by time, so each day's first and last
                // entries are its start and end.
                var infos = Read("WHERE accessTime >= @p0 AND accessTime < @p1 ORDER BY accessTime", ToText(start), ToText(start.AddDays(dayNum)));
                // Every entry is scanned once per day: dayNum × entry count comparisons.
                for (var i = 0; i < dayNum; i++)
                {
                    var day = new List<SoftOperationInfo>();
                    foreach (var info in infos)
                    {
                        if (info.AccessTime.Date == start.AddDays(i))
                        {
                            day.Add(info);
                        }
                    }
                    // A day without entries gets a default WorkInfo.
                    days.Add(day.Count == 0 ? new WorkInfo() : new WorkInfo { StartTime = day[0].AccessTime, EndTime = day[day.Count - 1].AccessTime, SumOfManipulationTime = Minutes(day) });
                }

                // アプリケーション (Name) ごと、最初に使った順
                var names = new List<string>();
                var apps = new List<List<SoftOperationInfo>>();
                foreach (var info in infos)
                {
                    // Entries with a null Name fall into one group, since IndexOf matches null.
                    var index = names.IndexOf(info.Name);
                    if (index < 0)
                    {
                        index = names.Count;
                        names.Add(info.Name);
                        apps.Add(new List<SoftOperationInfo>());
                    }
                    apps[index].Add(info);
                }
                for (var i = 0; i < names.Count; i++)
                {
                    windows.Add(new WindowWorkInfo { WindowTitle = names[i], SumOfManipulationTime = Minutes(apps[i]) });
                    // Minutes are counted per application, so a minute shared by two applications
                    // counts twice: A and B both at 10:00 give sum 2 but one day minute.
                    sum += windows[i].SumOfManipulationTime;
                }

                // 時系列: 同じアプリケーションを続けて (次の分までに) 使ったエントリは 1 件にまとめる
                WindowWorkInfoEx last = null;
                for (var i = 0; series != null && i < infos.Count; i++)
                {
                    var info = infos[i];
                    // Minute numbers, not elapsed time: an end at 10:05:59 merges with 10:06:00
                    // (difference 1) but not with 10:07:00 (difference 2). Another application in
                    // between starts a new entry.
                    if (last != null && last.WindowTitle == info.Name && info.AccessTime.Ticks / TimeSpan.TicksPerMinute - last.EndTime.Ticks / TimeSpan.TicksPerMinute <= 1)
                    {
                        last.EndTime = info.AccessTime;
                    }
                    else
                    {
                        last = new WindowWorkInfoEx { WindowTitle = info.Name, StartTime = info.AccessTime, EndTime = info.AccessTime };
                        series.Add(last);
                    }
                }
                return 0;
            }
            catch (Exception e)
            {
                Message?.Invoke("StorageManager read error: " + e.ToString());
                return 1;
            }
        }

        /// <summary>
        /// Distinct minute numbers: entries at 10:00:10, 10:00:50 and 10:02:00 count 2.
        /// </summary>
        private static int Minutes(IEnumerable<SoftOperationInfo> infos)
        {
            var minutes = new HashSet<long>();
            foreach (var info in infos)
            {
                minutes.Add(info.AccessTime.Ticks / TimeSpan.TicksPerMinute);
            }
            return minutes.Count;
        }

        private static string ToText(DateTime dateTime)
        {
            // A fixed culture keeps the stored text independent of the machine's regional
            // settings.
            return dateTime.ToString(AutoDailyDevKit.GlobalParams.DATE_TIME_SQLITE_FORMAT, new CultureInfo("en-US"));
        }

        /// <summary>
        /// values は順に @p0, @p1, ... に渡す
        /// </summary>
        private List<SoftOperationInfo> Read(string condition, params object[] values)
        {
            var infos = new List<SoftOperationInfo>();
            lock (_LockObj)
            {
                // condition is pasted into the SQL as is; the values go in only as parameters.
                DatabaseManager.GetRecord(_ConnectionString, $"SELECT {Columns} FROM {TableName} {condition}", reader =>
                {
                    while (reader.Read())
                    {
                        // NULL columns become null strings; accessTime is NOT NULL, so GetDateTime
                        // always has a value.
                        infos.Add(SoftOperationInfo.Create(reader.GetDateTime(0), reader[1] as string, reader[2] as string, reader[3] as string,
                            reader[4] as string, reader[5] as string, reader[6] as string, reader[7] as string, reader[8] as string));
                    }
                }, values);
            }
            return infos;
        }
    }
}
