using AutoDaily.StorageManager;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using static TalviRia.CommonFunc;

namespace TalviRia
{
	namespace StorageManager
	{
		/// <summary>
		/// The print log of the print history: table PrinterLog, as PrintOperationInfoEx maps it,
		/// in PrinterLog.sqlite of the settings folder. Before SQLite the log was a CSV of
		/// PrintOperationInfo lines, which ImportCsv moves in.
		/// </summary>
		public class PrinterStorageManager : BaseStorageManager<PrintOperationInfoEx>
		{
			private string _CreateTableQuery = null;

			private string _AddQuery = null;

			protected override string TableName { get; } = "PrinterLog";

			protected override string FilePath { get; } = AutoDailyDevKit.GlobalParams.SettingFolderPath + "printOperationLog.csv";

			protected override string CreateTableQuery {
				get {
					if (_CreateTableQuery != null) return _CreateTableQuery;
					StringBuilder sb = new StringBuilder();
					sb.AppendLine("CREATE TABLE {0}( ");
					sb.AppendLine("    id INTEGER PRIMARY KEY AUTOINCREMENT");
					sb.AppendLine("    , accessTime DATETIME NOT NULL");
					sb.AppendLine("    , size TEXT");
					sb.AppendLine("    , title TEXT");
					sb.AppendLine("    , pageNum INT");
					sb.AppendLine("    , printerName TEXT");
					sb.AppendLine("    , color BIT");
					sb.AppendLine("    , duplex BIT");
					sb.AppendLine("    , exePath TEXT");
					sb.AppendLine("    , doWatermarkPrint BIT");
					sb.AppendLine("    , managerSent INTEGER DEFAULT 0");
					sb.AppendLine(")");
					sb.AppendLine("");
					_CreateTableQuery = String.Format(sb.ToString(), TableName);

					return _CreateTableQuery;
				}
			}

			protected override string AddQuery {
				get {
					if (_AddQuery != null) return _AddQuery;
					StringBuilder sb = new StringBuilder();
					sb.AppendLine("INSERT ");
					sb.AppendLine("INTO {0}( ");
					sb.AppendLine("    accessTime");
					sb.AppendLine("    , size");
					sb.AppendLine("    , title");
					sb.AppendLine("    , pageNum");
					sb.AppendLine("    , printerName");
					sb.AppendLine("    , color");
					sb.AppendLine("    , duplex");
					sb.AppendLine("    , exePath");
					sb.AppendLine("    , doWatermarkPrint");
					sb.AppendLine(") ");
					sb.AppendLine("VALUES ( @p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8 )");

					_AddQuery = String.Format(sb.ToString(), TableName);

					return _AddQuery;
				}
			}

			public override void Add(PrintOperationInfoEx info)
			{
				lock (_LockObj) {
					if (!DatabaseManager.ExecuteNonQuery(
							ConnectionString, AddQuery,
							info.OperationDateTime.ToString(GlobalParams.DATE_TIME_SQLITE_FORMAT, new CultureInfo("en-US")),
							info.Size ?? @"",
							info.Title ?? @"",
							info.PageNum,
							info.PrinterName ?? @"",
							info.Color ? 1 : 0,
							info.Duplex ? 1 : 0,
							info.ExePath ?? @"",
							info.DoWatermarkPrint ? 1 : 0)) {
						throw new Exception(@"ログ情報追加エラー");
					}
				}
			}

			public override void AddAll(IEnumerable<PrintOperationInfoEx> infos)
			{
				foreach (var info in infos) {
					Add(info);
				}
			}

			public override void Remove()
			{
				lock (_LockObj) {
					// Rows before today are deleted except those of the LogRetentionDays most recent
					// days that have rows.
					var query = String.Format(
							RemoveQuery,
							TableName,
							@"accessTime",
							DateTime.Now.Date.ToString(GlobalParams.YEAR_MONTH_DAY_SQLITE_FORMAT, new CultureInfo("en-US")),
							LogRetentionDays
						);

					DatabaseManager.ExecuteNonQuery(ConnectionString, query);
					DatabaseManager.ExecuteNonQuery(ConnectionString, "VACUUM");
				}
			}

			/// <summary>
			/// Reads the CSV of PrintOperationInfo lines and hands each one in the period to func as
			/// a PrintOperationInfoEx, until func returns true or maxItemNum lines (0 or less: no
			/// limit) were handed over. Lines that do not parse are skipped.
			/// </summary>
			public override void Read(DateTime startDateTime, DateTime endDateTime, int maxItemNum, Func<PrintOperationInfoEx, bool> func)
			{
				int count = 0;
				foreach (var line in ReadLinesFromSingleFile(FilePath, startDateTime, endDateTime, maxItemNum)) {
					if (0 < maxItemNum && count >= maxItemNum) break;

					var info = ToObject<PrintOperationInfo>(line);
					DateTime dateTime;
					if (info == null || !GetDateTimeRegistered(info, out dateTime) || !IsTarget(startDateTime, endDateTime, dateTime)) continue;

					count++;
					var infoEx = new PrintOperationInfoEx {
						OperationDateTime = info.OperationDateTime,
						Size = info.Size,
						Title = info.Title,
						PageNum = info.PageNum,
						PrinterName = info.PrinterName,
						Color = info.Color,
						Duplex = info.Duplex,
						ExePath = info.ExePath,
					};
					if (func(infoEx)) break;
				}
			}
		}
	}
}
