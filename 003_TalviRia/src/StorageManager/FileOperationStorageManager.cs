/*
 * Stores file-operation records in a SQLite table and reads them back from the log file. The
 * table-creation and insert SQL are built once and cached. Add and Remove serialize on the base
 * class's lock, and AddAll loops over Add. All three Read overloads funnel into the four-argument
 * one. It converts each line to the current or the older record type, filters by registration time
 * and feeds matches to a callback that can stop the scan.
 */
using AutoDaily;
using AutoDaily.StorageManager;
using TalviRia.LogReaderWriter;
using adjson;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Threading;

namespace TalviRia.StorageManager
{
    public class FileOperationStorageManager : BaseStorageManager<FileOperationInfoEx>
    {
        /// <summary>
        /// Lazily filled caches for the two SQL templates; null means not built yet.
        /// </summary>
        private string _CreateTableQuery;
        private string _AddQuery;

        public FilteringSettings Settings { private get; set; }

        protected override string TableName { get; } = "FileOperationLog";
        protected override string FilePath { get; } = GlobalParams.FileOperationLogFilePath;
        /// <summary>
        /// The UNIQUE key pairs with INSERT OR IGNORE in AddQuery. A second record with the same
        /// operationTime, filePath and operationType is therefore skipped rather than raising an
        /// error. managerSent is left out of the insert, so new rows start at 0.
        /// </summary>
        protected override string CreateTableQuery
        {
            get
            {
                if (this._CreateTableQuery != null) return this._CreateTableQuery;

                StringBuilder sql = new StringBuilder();
                sql.AppendLine("CREATE TABLE {0}( ");
                sql.AppendLine("    id INTEGER PRIMARY KEY AUTOINCREMENT");
                sql.AppendLine("    , operationTime DATETIME NOT NULL");
                sql.AppendLine("    , fileName TEXT");
                sql.AppendLine("    , filePath TEXT");
                sql.AppendLine("    , fileSize INTEGER");
                sql.AppendLine("    , hash TEXT");
                sql.AppendLine("    , programPath TEXT");
                sql.AppendLine("    , operationType INTEGER");
                sql.AppendLine("    , createdDateTime DATETIME");
                sql.AppendLine("    , updatedDateTime DATETIME");
                sql.AppendLine("    , lastAccessDateTime DATETIME");
                sql.AppendLine("    , beforeFileName TEXT");
                sql.AppendLine("    , beforeFilePath TEXT");
                sql.AppendLine("    , managerSent INTEGER DEFAULT 0");
                sql.AppendLine("    , UNIQUE ( ");
                sql.AppendLine("        operationTime");
                sql.AppendLine("        , filePath");
                sql.AppendLine("        , operationType");
                sql.AppendLine("      )");
                sql.AppendLine(")");
                sql.AppendLine("");

                this._CreateTableQuery = string.Format(sql.ToString(), this.TableName);

                return this._CreateTableQuery;
            }
        }
        /// <summary>
        /// Unlike CreateTableQuery, this cached template keeps {0} unformatted. Add supplies the
        /// table name as argument 0 and the record values as 1 to 12. Quoted placeholders hold text
        /// or dates; {4} file size and {7} operation type are written as bare numbers.
        /// </summary>
        protected override string AddQuery
        {
            get
            {
                if (this._AddQuery != null) return this._AddQuery;

                StringBuilder sql = new StringBuilder();
                sql.AppendLine("INSERT OR IGNORE ");
                sql.AppendLine("INTO {0}( ");
                sql.AppendLine("    operationTime");
                sql.AppendLine("    , fileName");
                sql.AppendLine("    , filePath");
                sql.AppendLine("    , fileSize");
                sql.AppendLine("    , hash");
                sql.AppendLine("    , programPath");
                sql.AppendLine("    , operationType");
                sql.AppendLine("    , createdDateTime");
                sql.AppendLine("    , updatedDateTime");
                sql.AppendLine("    , lastAccessDateTime");
                sql.AppendLine("    , beforeFileName");
                sql.AppendLine("    , beforeFilePath");
                sql.AppendLine(") ");
                sql.AppendLine("VALUES ( ");
                sql.AppendLine("    '{1}'");
                sql.AppendLine("    , '{2}'");
                sql.AppendLine("    , '{3}'");
                sql.AppendLine("    , {4}");
                sql.AppendLine("    , '{5}'");
                sql.AppendLine("    , '{6}'");
                sql.AppendLine("    , {7}");
                sql.AppendLine("    , '{8}'");
                sql.AppendLine("    , '{9}'");
                sql.AppendLine("    , '{10}'");
                sql.AppendLine("    , '{11}'");
                sql.AppendLine("    , '{12}'");
                sql.AppendLine(")");
                sql.AppendLine("");

                this._AddQuery = sql.ToString();

                return this._AddQuery;
            }
        }

        public FileOperationStorageManager()
        {
            Settings = FilteringSettings.Init();
        }

        public override void Add(FileOperationInfoEx info)
        {
            lock (this._LockObj)
            {
                var settings = this.Settings;

                // Each text value has its single quotes doubled so it stays inside its SQL
                // literal, and null text becomes empty. For example, it's.txt is written as
                // 'it''s.txt'. Dates use a fixed en-US culture so the output does not depend on
                // the machine's culture.
                string query = string.Format(this.AddQuery,
                                            TableName,
                                            info.OperationDateTime.ToString(AutoDailyDevKit.GlobalParams.DATE_TIME_SQLITE_FORMAT, new CultureInfo("en-US")),
                                            info.FileName != null ? info.FileName.Replace("'", "''") : "",
                                            info.FilePath != null ? info.FilePath.Replace("'", "''") : "",
                                            info.FileSize,
                                            info.Hash != null ? info.Hash.Replace("'", "''") : "",
                                            info.ProgramPath != null ? info.ProgramPath.Replace("'", "''") : "",
                                            info.OperationType,
                                            info.CreatedDateTime.ToString(AutoDailyDevKit.GlobalParams.DATE_TIME_SQLITE_FORMAT, new CultureInfo("en-US")),
                                            info.UpdatedDateTime.ToString(AutoDailyDevKit.GlobalParams.DATE_TIME_SQLITE_FORMAT, new CultureInfo("en-US")),
                                            info.LastAccessDateTime.ToString(AutoDailyDevKit.GlobalParams.DATE_TIME_SQLITE_FORMAT, new CultureInfo("en-US")),
                                            info.BeforeFileName != null ? info.BeforeFileName.Replace("'", "''") : "",
                                            info.BeforeFilePath != null ? info.BeforeFilePath.Replace("'", "''") : ""
                                            );

                // A failed insert is raised as an exception; leaving the lock statement releases
                // the lock.
                if (!DatabaseManager.ExecuteNonQuery(this.ConnectionString, query))
                {
                    throw new Exception("ログ情報追加エラー");
                }
            }
        }

        /// <summary>
        /// Each record takes the lock separately, so other calls can interleave. An exception stops
        /// the loop, and the records before it stay stored.
        /// </summary>
        public override void AddAll(IEnumerable<FileOperationInfoEx> infos)
        {
            foreach (var info in infos)
            {
                this.Add(info);
            }
        }

        public override void Remove()
        {
            lock (this._LockObj)
            {
                // Fills the base class's RemoveQuery template with the table name, the date column
                // to compare, today's date in year-month-day form and the retention period in
                // days.
                string query = string.Format(this.RemoveQuery,
                                (TableName),
                                "operationTime",
                                DateTime.Now.Date.ToString(AutoDailyDevKit.GlobalParams.YEAR_MONTH_DAY_SQLITE_FORMAT, new CultureInfo("en-US")),
                                (this.LogRetentionDays)
                                );

                DatabaseManager.ExecuteNonQuery(this.ConnectionString, query);
                // VACUUM rebuilds the SQLite file so that space freed by the delete is given back.
                // Both results are ignored, so Remove never reports failure.
                DatabaseManager.ExecuteNonQuery(this.ConnectionString, "VACUUM");
            }
        }

        public override void Read(DateTime startDateTime, DateTime endDateTime, Action<FileOperationInfoEx> action)
        {
            // A maxItemNum of 0 disables the count limit, and the callback always returns false,
            // so every matching record is delivered.
            this.Read(startDateTime, endDateTime, 0, i =>
             {
                 action(i);
                 return false;
             });
        }
        public override void Read(DateTime startDateTime, int maxItemNum, Action<FileOperationInfoEx> action)
        {
            // The end bound is new DateTime(0), the zero-tick value; how it is treated is left to
            // ReadLinesFromSingleFile and IsTarget. The callback never aborts, so only maxItemNum
            // limits the scan.
            this.Read(startDateTime, new DateTime(0), maxItemNum, i =>
            {
                action(i);
                return false;
            });
        }
        public override void Read(DateTime startDateTime, DateTime endDateTime, int maxItemNum, Func<FileOperationInfoEx, bool> func)
        {
            if (func == null) return;

            int count = 0;
            bool aborted = false;
            foreach (string line in this.ReadLinesFromSingleFile(this.FilePath, startDateTime, endDateTime, maxItemNum))
            {
                Thread.Sleep(1);

                // After a one-millisecond pause per line, the limits are checked before that line
                // is converted. The loop therefore stops on the line after the limit is reached or
                // after the callback returns true. && binds tighter than ||, so the count limit
                // applies only when maxItemNum is positive. Example: with maxItemNum 2, the line
                // read after two matches breaks the loop. If the file ends first, nothing is
                // logged.
                if (maxItemNum > 0 && count >= maxItemNum || aborted)
                {
                    Message?.Invoke($"break start={startDateTime} end={endDateTime} max={maxItemNum} count={count} aborted={aborted}");
                    break;
                }

                // When conversion to FileOperationInfo gives null, the line is retried as
                // FileOperationInfoEx and marked as the older form. A line that gives null both
                // ways is skipped and not counted.
                var info = CommonFunc.ToObject<FileOperationInfo>(line);
                FileOperationInfoEx infoEx = null;
                bool isOld = false;

                if (info == null)
                {
                    infoEx = CommonFunc.ToObject<FileOperationInfoEx>(line);
                    isOld = true;
                }

                if (info != null || infoEx != null)
                {
                    DateTime logDateTime;

                    // The registration time comes from whichever type was converted. The record is
                    // used only if that time is found and IsTarget accepts it for the requested
                    // range, and only such records count toward maxItemNum.
                    if (((!isOld && CommonFunc.GetDateTimeRegistered<FileOperationInfo>(info, out logDateTime)) || (isOld && CommonFunc.GetDateTimeRegistered<FileOperationInfoEx>(infoEx, out logDateTime))) && this.IsTarget(startDateTime, endDateTime, logDateTime))
                    {
                        if (isOld == false)
                        {
                            // Current-form records are wrapped so that the callback always
                            // receives a FileOperationInfoEx.
                            infoEx = new FileOperationInfoEx(info);
                        }
                        aborted = func(infoEx);
                        count++;
                    }
                }
            }
        }
    }
}
