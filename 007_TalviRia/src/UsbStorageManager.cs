/*
 * Stores USB operation records in a SQLite table and reads them back from day-named files. Add and
 * AddAll turn each UsbOperationInfo into an INSERT built from the cached AddQuery text, doubling
 * apostrophes inside the quoted values. Remove deletes rows older than the retention window and
 * then compacts the database. Read picks the date-named files in the USB operation folder that
 * fall in the requested range and clears the table rows for each file's day. It then passes the
 * parsed, range-checked records to the caller's callback in batches of up to 1000, and each
 * operation holds a lock while it runs.
 */
using AutoDaily.StorageManager;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using AutoDailyDevKit;
using NorlaDor;
using static TalviRia.CommonFunc;
using System.Globalization;

namespace TalviRia
{
	namespace StorageManager
	{
		public class UsbStorageManager : BaseStorageManager<UsbOperationInfo>
		{
			/// <summary>
			/// Built on first use and then reused; the table name is filled in once, when the text
			/// is built.
			/// </summary>
			private string _CreateTableQuery = null;

			/// <summary>
			/// Holds the INSERT template, which keeps its {0} placeholder so that each call
			/// supplies the table name together with the values.
			/// </summary>
			private string _AddQuery = null;

			protected override string TableName { get; } = "UsbOperationLog";

			protected override string FilePath { get; } = GlobalParams.UsbOperationFolderPath;

			protected override string CreateTableQuery {
				get {
					if (_CreateTableQuery != null) return _CreateTableQuery;
					StringBuilder sb = new StringBuilder();
					// The managerSent column is left out of AddQuery, so every inserted row starts
					// with its default of 0.
					sb.AppendLine("CREATE TABLE {0}( ");
					sb.AppendLine("    id INTEGER PRIMARY KEY AUTOINCREMENT");
					sb.AppendLine("    , dataTimeFetched DATETIME NOT NULL");
					sb.AppendLine("    , type TEXT");
					sb.AppendLine("    , driveLetter TEXT");
					sb.AppendLine("    , copyToDir TEXT");
					sb.AppendLine("    , copyToFileName TEXT");
					sb.AppendLine("    , vendorName TEXT");
					sb.AppendLine("    , productName TEXT");
					sb.AppendLine("    , serialName TEXT");
					sb.AppendLine("    , description TEXT");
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
					sb.AppendLine("INSERT OR REPLACE ");
					sb.AppendLine("INTO {0}( ");
					sb.AppendLine("    dataTimeFetched");
					sb.AppendLine("    , type");
					sb.AppendLine("    , driveLetter");
					sb.AppendLine("    , copyToDir");
					sb.AppendLine("    , copyToFileName");
					sb.AppendLine("    , vendorName");
					sb.AppendLine("    , productName");
					sb.AppendLine("    , serialName");
					sb.AppendLine("    , description");
					sb.AppendLine(") ");
					sb.AppendLine("VALUES ( ");
					// Placeholders 1 to 9 follow the column list in order, starting with the
					// timestamp and ending with description.
					sb.AppendLine("    '{1}'");
					sb.AppendLine("    , '{2}'");
					sb.AppendLine("    , '{3}'");
					sb.AppendLine("    , '{4}'");
					sb.AppendLine("    , '{5}'");
					sb.AppendLine("    , '{6}'");
					sb.AppendLine("    , '{7}'");
					sb.AppendLine("    , '{8}'");
					sb.AppendLine("    , '{9}'");
					sb.AppendLine(")");
					sb.AppendLine("");

					_AddQuery = sb.ToString();

					return _AddQuery;
				}
			}

			/// <summary>
			/// Only this class reads it; the constructor gives it the value from
			/// FilteringSettings.Init.
			/// </summary>
			public FilteringSettings Settings { private get; set; }

			public UsbStorageManager()
			{
				Settings = FilteringSettings.Init();
			}

			public override void Add(UsbOperationInfo info)
			{
				lock (_LockObj) {
					var settings = Settings;

					// The timestamp is formatted with the en-US culture, so the text does not
					// change with the machine's culture. Apostrophes are doubled to stay inside
					// the quoted literal, and a null property is stored as an empty string.
					var query = String.Format(
							AddQuery, TableName,
							info.OperationDateTime.ToString(GlobalParams.DATE_TIME_SQLITE_FORMAT, new CultureInfo("en-US")),
							info.Type?.Replace(@"'", @"''") ?? @"",
							info.DriveLetter?.Replace(@"'", @"''") ?? @"",
							info.CopyToDir?.Replace(@"'", @"''") ?? @"",
							info.CopyToFileName?.Replace(@"'", @"''") ?? @"",
							info.VendorName?.Replace(@"'", @"''") ?? @"",
							info.ProductName?.Replace(@"'", @"''") ?? @"",
							info.SerialName?.Replace(@"'", @"''") ?? @"",
							info.Description?.Replace(@"'", @"''") ?? @""
						);

					// A failed insert becomes an exception, so the caller is never left believing
					// the row was written.
					if (!DatabaseManager.ExecuteNonQuery(ConnectionString, query)) {
						throw new Exception(@"ログ情報追加エラー");
					}
				}
			}

			/// <summary>
			/// Every insert goes into one BEGIN/COMMIT script, which is sent in a single call. An
			/// empty sequence sends only the two transaction statements.
			/// </summary>
			public override void AddAll(IEnumerable<UsbOperationInfo> infos)
			{
				lock (_LockObj) {
					try {
						var settings = Settings;

						var sbQuery = new StringBuilder();
						sbQuery.AppendLine("BEGIN TRANSACTION;");

						foreach (var info in infos) {
							var query = String.Format(
								AddQuery, TableName,
								info.OperationDateTime.ToString(GlobalParams.DATE_TIME_SQLITE_FORMAT, new CultureInfo("en-US")),
								info.Type?.Replace(@"'", @"''") ?? @"",
								info.DriveLetter?.Replace(@"'", @"''") ?? @"",
								info.CopyToDir?.Replace(@"'", @"''") ?? @"",
								info.CopyToFileName?.Replace(@"'", @"''") ?? @"",
								info.VendorName?.Replace(@"'", @"''") ?? @"",
								info.ProductName?.Replace(@"'", @"''") ?? @"",
								info.SerialName?.Replace(@"'", @"''") ?? @"",
								info.Description?.Replace(@"'", @"''") ?? @""
							);

							sbQuery.AppendLine(query + ";");
						}
						sbQuery.AppendLine("COMMIT;");

						if (!DatabaseManager.ExecuteNonQuery(ConnectionString, sbQuery.ToString())) {
							throw new Exception(@"USBログ情報追加エラー");
						}
					}
					catch (Exception ex) {
						// Failures are reported through Message and rethrown, so the caller
						// learns that the batch was not stored, as with Add.
						Message?.Invoke(@"AddAll error: " + ex.ToString());
						throw;
					}
				}
			}

			#region 削除処理
			public override void Remove()
			{
				lock (_LockObj) {
					// The cutoff is midnight of today minus LogRetentionDays; with 30 days, it is
					// midnight thirty days before today.
					var dt = DateTime.Now.Date.AddDays(-LogRetentionDays);
					var query = String.Format(
							RemoveQuery,
							TableName,
							@"dataTimeFetched",
							dt.ToString(GlobalParams.YEAR_MONTH_DAY_SQLITE_FORMAT, new CultureInfo("en-US")),
							0	// no older days are kept past the cutoff
						);

					//DB削除
					DatabaseManager.ExecuteNonQuery(ConnectionString, query);

					//DB事後処理
					DatabaseManager.ExecuteNonQuery(ConnectionString, "VACUUM");
				}
			}

			public override void Read(DateTime startDateTime, DateTime endDateTime, Action<IEnumerable<UsbOperationInfo>> action)
			{
				Read(startDateTime, endDateTime, 0, p => {
					action(p);
					return false;
				});
			}

			/// <summary>
			/// A zero DateTime means there is no end bound, so every file from the start day onward
			/// qualifies.
			/// </summary>
			public override void Read(DateTime startDateTime, int maxItemNum, Action<UsbOperationInfo> action)
			{
				Read(startDateTime, new DateTime(0), maxItemNum, p => {
					action(p);
					return false;
				});
			}

			public override void Read(DateTime startDateTime, DateTime endDateTime, int maxItemNum, Func<IEnumerable<UsbOperationInfo>, bool> func)
			{
				// With no callback, the method returns before any file is selected and before any
				// row is deleted.
				if (func == null) {
					return;
				}

				lock (lockObj) {
					IEnumerable<string> paths = new List<string>();
					// A zero DateTime marks an open bound, and these branches choose which of the
					// two bounds apply. File names are parsed as dates and compared with the
					// bounds' Date parts, so the time of day in a bound does not exclude its own
					// day's file.
					if (startDateTime != new DateTime(0) && endDateTime != new DateTime(0)) {
						paths = NorlaDor.Utility.GetDateNameFiles(GlobalParams.UsbOperationFolderPath).Where(path => {
							var dt = DateTime.ParseExact(
								Path.GetFileNameWithoutExtension(path),
								GlobalParams.YEAR_MONTH_DAY_FORMAT2,
								new CultureInfo(@"en-US"));
							return (startDateTime.Date <= dt && dt <= endDateTime.Date);
						});
					}
					else if (startDateTime != new DateTime(0)) {
						paths = NorlaDor.Utility.GetDateNameFiles(GlobalParams.UsbOperationFolderPath).Where(path => {
							var dt = DateTime.ParseExact(
								Path.GetFileNameWithoutExtension(path),
								GlobalParams.YEAR_MONTH_DAY_FORMAT2,
								new CultureInfo(@"en-US"));
							return (startDateTime.Date <= dt);
						});
					}
					else if (endDateTime != new DateTime(0)) {
						paths = NorlaDor.Utility.GetDateNameFiles(GlobalParams.UsbOperationFolderPath).Where(path => {
							var dt = DateTime.ParseExact(
								Path.GetFileNameWithoutExtension(path),
								GlobalParams.YEAR_MONTH_DAY_FORMAT2,
								new CultureInfo(@"en-US"));
							return (dt <= endDateTime.Date);
						});
					}
					else {
						paths = NorlaDor.Utility.GetDateNameFiles(GlobalParams.UsbOperationFolderPath);
					}

					int cntMax = 0;
					foreach (var path in paths) {
						// Once the limit is reached no later file is read, so its day's rows are
						// not cleared either.
						if (0 < maxItemNum && cntMax >= maxItemNum) break;

						try {
							var fileNameWithoutExt = Path.GetFileName(path).Replace(".dat", "");
							// The name is parsed a second time, from the file name with ".dat"
							// removed, to get the day whose rows are cleared.
							var date = DateTime.ParseExact(fileNameWithoutExt, "yyyyMMdd", null);

							// Before the file's lines are read, all table rows whose date matches
							// the file's day are deleted.
							string strQuery = "DELETE FROM " + TableName + $@" WHERE DATE(dataTimeFetched) = '{
								date.ToString(GlobalParams.YEAR_MONTH_DAY_SQLITE_FORMAT, new CultureInfo("en-US"))
							}'";
							DatabaseManager.ExecuteNonQuery(ConnectionString, strQuery);

							var infos = new List<UsbOperationInfo>();
							// Records are passed on in groups of this size; for example, 2500
							// matching lines give callbacks of 1000, 1000 and then 500.
							int cntUnit = 1000;

							Message?.Invoke(path + @" READ START");

							foreach (var info_line in ReadLinesFromSingleFile(path, startDateTime, endDateTime, maxItemNum)) {
								if (0 < maxItemNum && cntMax >= maxItemNum) break;

								var values = info_line.Split(',');
								// Short lines are padded with empty fields up to the 10 properties,
								// the last (managerSent) with 0, so that lines missing trailing
								// values still convert.
								while (values.Length < 10) {
									// For example, an 8-field line first gains an empty ninth
									// field and then "0" as its tenth.
									Array.Resize(ref values, values.Length + 1);
									values[values.Length - 1] = values.Length == 10 ? "0" : "";
								}
								var info = ToObject<UsbOperationInfo>(String.Join(",", values));
								DateTime tmpDt = new DateTime();
								// A line is skipped when it does not convert, when its registered
								// time cannot be read, or when that time falls outside the
								// requested range. Skipped lines do not count toward maxItemNum.
								if (info == null ||
									GetDateTimeRegistered(info, out tmpDt) == false ||
									IsTarget(startDateTime, endDateTime, tmpDt) == false) continue;

								infos.Add(info);
								cntMax++;

								if (infos.Count >= cntUnit) {
									func(infos);
									infos.Clear();
								}
							}
							// Sends the remainder that did not fill a whole group.
							if (infos.Count > 0) {
								func(infos);
							}
							Message?.Invoke(path + @" READ END");
						}
						catch (Exception ex) {
							// An error in one file is reported through Message, and the loop goes
							// on to the next file.
							Message?.Invoke(ex.ToString() ?? "");
						}
					}
				}
			}
			#endregion
		}
	}
}
