using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;
using System.Linq;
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
            _ConnectionString = $"Data Source={settingFolderPath}{TableName}.sqlite;";
            DatabaseManager.CreateTable(_ConnectionString, TableName,
                $"CREATE TABLE {TableName}(accessTime DATETIME NOT NULL, operationDetail TEXT, name TEXT, version TEXT, exeName TEXT, hash TEXT, path TEXT, description TEXT, productName TEXT)");
        }

        public void AddSoftOperationInfo(SoftOperationInfo info)
        {
            Query($"INSERT INTO {TableName}({Columns}) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8)", command => command.ExecuteNonQuery(),
                ToText(info.AccessTime), info.OperationDetail, info.Name, info.Version, info.ExeName, info.Hash, info.Path, info.Description, info.ProductName);
        }

        /// <summary>
        /// 最新エントリの日から daysBefore 日以上前の日のエントリを削除する
        /// </summary>
        public void RemoveSoftOperationInfo(int daysBefore)
        {
            Query($"DELETE FROM {TableName} WHERE DATE(accessTime) <= DATE((SELECT MAX(accessTime) FROM {TableName}), @p0)", command => command.ExecuteNonQuery(),
                (-daysBefore) + " days");
        }

        /// <summary>
        /// maxItemNum が負なら全件
        /// </summary>
        public IEnumerable<SoftOperationInfo> GetSoftOperationInfoList(int maxItemNum)
        {
            return Read("ORDER BY accessTime DESC, rowid DESC LIMIT @p0", maxItemNum);
        }

        /// <summary>
        /// 最新エントリの日を含む saveDays 日間で最も古いエントリの日時。エントリがなければ既定値
        /// </summary>
        public DateTime GetLastRetentionDateOfSoftOperation(int saveDays)
        {
            return Read($"WHERE DATE(accessTime) > DATE((SELECT MAX(accessTime) FROM {TableName}), @p0) ORDER BY accessTime LIMIT 1", (-saveDays) + " days")
                .Select(info => info.AccessTime).FirstOrDefault();
        }

        public int GetDailyInfo(DateTime dateTime, out DailyInfo dailyInfo)
        {
            return Try(() => Work(dateTime.Date, 1,
                (days, windows) => new DailyInfo { WorkInfo = days[0], WindowWorkInfoList = windows }), out dailyInfo);
        }

        public int GetWeeklyInfo(DateTime dateTime, out WeeklyInfo weeklyInfo)
        {
            return Try(() => Work(WeekStart(dateTime), 7,
                (days, windows) => new WeeklyInfo { WorkInfoList = days, WindowWorkInfoList = windows, SumOfManipulationTime = windows.Sum(x => x.SumOfManipulationTime) }), out weeklyInfo);
        }

        public int GetMonthlyInfo(DateTime dateTime, out MonthlyInfo monthlyInfo)
        {
            return Try(() => Work(MonthStart(dateTime), DateTime.DaysInMonth(dateTime.Year, dateTime.Month),
                (days, windows) => new MonthlyInfo { WorkInfoList = days, WindowWorkInfoList = windows, SumOfManipulationTime = windows.Sum(x => x.SumOfManipulationTime) }), out monthlyInfo);
        }

        public int GetDailyPrinterLogInfo(DateTime dateTime, out PrinterLogInfo printerLogInfo)
        {
            return Try(() => PrinterLog(dateTime.Date, dateTime.Date.AddDays(1)), out printerLogInfo);
        }

        public int GetWeeklyPrinterLogInfo(DateTime dateTime, out PrinterLogInfo printerLogInfo)
        {
            return Try(() => PrinterLog(WeekStart(dateTime), WeekStart(dateTime).AddDays(7)), out printerLogInfo);
        }

        public int GetMonthlyPrinterLogInfo(DateTime dateTime, out PrinterLogInfo printerLogInfo)
        {
            return Try(() => PrinterLog(MonthStart(dateTime), MonthStart(dateTime).AddMonths(1)), out printerLogInfo);
        }

        private static DateTime WeekStart(DateTime dateTime)
        {
            return dateTime.Date.AddDays(-(int)dateTime.DayOfWeek);
        }

        private static DateTime MonthStart(DateTime dateTime)
        {
            return new DateTime(dateTime.Year, dateTime.Month, 1);
        }

        /// <summary>
        /// 読めたら 0、読めなければ 1 (info は null)
        /// </summary>
        private int Try<T>(Func<T> read, out T info) where T : class
        {
            try
            {
                info = read();
                return 0;
            }
            catch (Exception e)
            {
                Message?.Invoke("StorageManager read error: " + e.ToString());
                info = null;
                return 1;
            }
        }

        private PrinterLogInfo PrinterLog(DateTime start, DateTime end)
        {
            var list = new List<PrintOperationInfoEx>();
            PrinterLogReader.Read(start, end, list);
            return new PrinterLogInfo { PrinterLogList = list };
        }

        /// <summary>
        /// start から dayNum 日間のエントリから、1 日 1 件の作業時間情報とアプリケーションごとの使用時間を求める
        /// </summary>
        private T Work<T>(DateTime start, int dayNum, Func<List<WorkInfo>, List<WindowWorkInfo>, T> create)
        {
            var infos = Read("WHERE accessTime >= @p0 AND accessTime < @p1 ORDER BY accessTime", ToText(start), ToText(start.AddDays(dayNum)));
            var days = Enumerable.Range(0, dayNum).Select(i => infos.Where(info => info.AccessTime.Date == start.AddDays(i)).ToList())
                .Select(day => day.Count == 0 ? new WorkInfo() : new WorkInfo { StartTime = day.First().AccessTime, EndTime = day.Last().AccessTime, SumOfManipulationTime = Minutes(day) })
                .ToList();
            var windows = infos.GroupBy(info => info.Name)
                .Select(app => new WindowWorkInfo { WindowTitle = app.Key, SumOfManipulationTime = Minutes(app) })
                .ToList();
            return create(days, windows);
        }

        private static int Minutes(IEnumerable<SoftOperationInfo> infos)
        {
            return infos.Select(info => info.AccessTime.Ticks / TimeSpan.TicksPerMinute).Distinct().Count();
        }

        private static string ToText(DateTime dateTime)
        {
            return dateTime.ToString(AutoDailyDevKit.GlobalParams.DATE_TIME_SQLITE_FORMAT, new CultureInfo("en-US"));
        }

        private List<SoftOperationInfo> Read(string condition, params object[] values)
        {
            return Query($"SELECT {Columns} FROM {TableName} {condition}", command =>
            {
                var infos = new List<SoftOperationInfo>();
                using (var reader = command.ExecuteReader())
                {
                    Func<int, string> text = i => reader[i] as string;
                    while (reader.Read())
                    {
                        infos.Add(SoftOperationInfo.Create(reader.GetDateTime(0), text(1), text(2), text(3), text(4), text(5), text(6), text(7), text(8)));
                    }
                }
                return infos;
            }, values);
        }

        /// <summary>
        /// values は順に @p0, @p1, ... に渡す
        /// </summary>
        private T Query<T>(string sql, Func<SQLiteCommand, T> func, params object[] values)
        {
            lock (_LockObj)
            {
                using (var connection = new SQLiteConnection(_ConnectionString))
                using (var command = new SQLiteCommand(sql, connection))
                {
                    connection.Open();
                    for (var i = 0; i < values.Length; i++)
                    {
                        command.Parameters.AddWithValue("@p" + i, values[i]);
                    }
                    return func(command);
                }
            }
        }
    }
}
