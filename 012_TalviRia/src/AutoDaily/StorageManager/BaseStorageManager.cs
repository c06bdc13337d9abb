/*
 * Abstract base that keeps one log table in its own SQLite file, layered on the log reader it
 * inherits. Subclasses supply the table name, the schema and the add and remove logic. Start
 * creates the table, and ImportCsv or ImportDat move an older CSV file or log directory into the
 * database. The GetLogList overloads read rows back through LINQ to SQL. The file path and
 * connection string are computed lazily from TableName and cached, and reads are serialized on
 * _LockObj.
 */
using AutoDailyDevKit;
using TalviRia;
using GlobalParams = AutoDailyDevKit.GlobalParams;
using Ionic.Zip;
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Resources;
using System.Text;
using System.Threading.Tasks;

namespace AutoDaily.StorageManager
{
    /// <summary>
    /// SQLiteによるログ保存の基底クラス
    /// </summary>
    public abstract class BaseStorageManager<T> : TalviRia.LogReaderWriter.BaseLogReaderWriter<T> where T : class, IStorageTable, new()
    {
        /// <summary>
        /// Both GetLogList overloads take this lock, so one instance runs at most one of these
        /// reads at a time; subclasses can take the same lock for their writes.
        /// </summary>
        protected readonly object _LockObj = new object();
        /// <summary>
        /// In the shown code this only limits how old a migration backup may get: with the default
        /// 7, a backup created eight days ago is deleted on the next import call.
        /// </summary>
        public int LogRetentionDays { get; set; } = 7;

        /// <summary>
        /// Names both the table and the SQLite file, so each subclass gets its own database file.
        /// </summary>
        protected abstract string TableName { get; }
        protected abstract string CreateTableQuery { get; }
        protected abstract string AddQuery { get; }
        abstract public void Add(T info);
        abstract public void AddAll(IEnumerable<T> infos);
        abstract public void Remove(); // csv互換性を保つためTを受け取らない

        string _SqliteFilePath;
        protected string SqliteFilePath
        {
            get
            {
                if (_SqliteFilePath is null)
                {
                    // Plain concatenation, so SettingFolderPath must end with a separator: folder
                    // "D\" and table "Log" give "D\Log.sqlite". The result is cached, so later
                    // changes to SettingFolderPath are not picked up.
                    _SqliteFilePath = GlobalParams.SettingFolderPath + TableName + ".sqlite";
                }
                return _SqliteFilePath;
            }
        }

        string _ConnectionString;
        protected string ConnectionString
        {
            get
            {
                if (_ConnectionString is null)
                {
                    _ConnectionString = $"Data Source={SqliteFilePath};";
                }
                return _ConnectionString;
            }
        }

        string _RemoveQuery;
        /// <summary>
        /// Format template where {0} is the table, {1} a date-time column, {2} a cutoff date and
        /// {3} a count. It deletes rows dated before {2}, except those whose date is among the up
        /// to {3} dates returned by the inner query, which orders by {1} descending. Rows on or
        /// after {2} are never touched. The default is built once on first read, and the setter
        /// replaces it for all later reads.
        /// </summary>
        public string RemoveQuery
        {
            get
            {
                if(_RemoveQuery is null)
                {
                    var sb = new StringBuilder();
                    sb.AppendLine("DELETE FROM");
                    sb.AppendLine("    {0} ");
                    sb.AppendLine("WHERE");
                    sb.AppendLine("    DATE({1}) not in (");
                    sb.AppendLine("        SELECT");
                    sb.AppendLine("            DISTINCT DATE({1}) ");
                    sb.AppendLine("        FROM");
                    sb.AppendLine("            {0}");
                    sb.AppendLine("        WHERE");
                    sb.AppendLine("            DATE({1}) < '{2}' ");
                    sb.AppendLine("        ORDER BY");
                    sb.AppendLine("            {1} DESC");
                    sb.AppendLine("        LIMIT");
                    sb.AppendLine("            {3}");
                    sb.AppendLine("    )");
                    sb.AppendLine("    AND DATE({1}) < '{2}'");
                    sb.AppendLine("");
                    _RemoveQuery = sb.ToString();
                }
                return _RemoveQuery;
            }
            set
            {
                _RemoveQuery = value;
            }
        }

        /// <summary>
        /// Must run before the first Add so the table exists; the import methods create it
        /// themselves.
        /// </summary>
        public void Start()
        {
            DatabaseManager.CreateTable(ConnectionString, TableName, CreateTableQuery);
        }

        /// <summary>
        /// Moves the CSV log at FilePath into SQLite. It copies the file to FilePath + ".bk", hands
        /// Add to ReadAll for the records, then deletes the CSV. Any failure is only reported
        /// through Message, and rows already added stay. The CSV remains if the delete was not
        /// reached, so a later call imports it again.
        /// </summary>
        public void ImportCsv()
        {
            var backUpFilePath = FilePath + ".bk";

            // バックアップファイルがあり、かつ古い場合は削除
            if (File.Exists(backUpFilePath))
            {
                // Age is judged by creation time against now minus LogRetentionDays, and this
                // check runs even when there is no CSV left to import.
                if (File.GetCreationTime(backUpFilePath) < DateTime.Now.AddDays(-LogRetentionDays))
                {
                    File.Delete(backUpFilePath);
                }
            }

            if (!string.IsNullOrEmpty(FilePath) && File.Exists(FilePath))
            {
                try
                {
                    Message?.Invoke("SQLite対応前のCSVファイルインポート処理開始");

                    File.Copy(FilePath, backUpFilePath, true);
                    Message?.Invoke("SQLite対応前のCSVファイルバックアップ完了: " + backUpFilePath);

                    DatabaseManager.CreateTable(ConnectionString, TableName, CreateTableQuery);
                    ReadAll(Add);
                    Message?.Invoke("SQLite対応前のCSVファイルインポート完了: " + FilePath);

                    // The source is removed only after ReadAll has returned without error.
                    File.Delete(FilePath);
                    Message?.Invoke("SQLite対応前のCSVファイル削除完了: " + FilePath);
                }
                catch (Exception e)
                {
                    Message?.Invoke("SQLite対応前のCSVファイル取り込みエラー: " + e.ToString());
                }
            }
        }

        /// <summary>
        /// Same migration for a directory of log files at FilePath, run on a long-running task. The
        /// returned task completes with true when the import finishes or there is nothing to
        /// import. It faults with the caught exception after that exception is reported through
        /// Message.
        /// </summary>
        public Task ImportDat()
        {
            var tcs = new TaskCompletionSource<bool>();
            Task.Factory.StartNew(
                () =>
                {
                    try
                    {
                        // Path.Combine gets one already concatenated string, so the zip lands
                        // directly in SettingFolderPath under a fixed name shared by every
                        // subclass that calls this.
                        var backUpFilePath = Path.Combine(GlobalParams.SettingFolderPath + "usbOperationLog.zip");

                        // バックアップファイルがあり、かつ古い場合は削除
                        if (File.Exists(backUpFilePath))
                        {
                            if (File.GetCreationTime(backUpFilePath) < DateTime.Now.AddDays(-LogRetentionDays))
                            {
                                File.Delete(backUpFilePath);
                            }
                        }

                        // Imports only when FilePath is an existing directory with at least one
                        // file directly inside it; an empty directory is left alone.
                        if (!string.IsNullOrEmpty(FilePath) && Directory.Exists(FilePath) && Directory.GetFiles(FilePath).Length != 0)
                        {
                            Message?.Invoke("SQLite対応前のUSBログインポート処理開始");

                            // Any remaining backup is removed so the archive is saved into a fresh
                            // file.
                            if (File.Exists(backUpFilePath))
                            {
                                File.Delete(backUpFilePath);
                            }

                            using (var zip = new ZipFile())
                            {
                                zip.AddDirectory(FilePath);
                                zip.Save(backUpFilePath);
                            }

                            Message?.Invoke("SQLite対応前のUSBログバックアップ完了: " + backUpFilePath);

                            DatabaseManager.CreateTable(ConnectionString, TableName, CreateTableQuery);
                            // Uses AddAll, which takes a sequence of records, where ImportCsv uses
                            // the single-record Add.
                            ReadAll(AddAll);
                            Message?.Invoke("SQLite対応前のUSBログインポート完了: " + FilePath);

                            // Recursive delete of the whole log directory, reached only after both
                            // the zip backup and the import succeeded.
                            Directory.Delete(FilePath, true);
                            Message?.Invoke("SQLite対応前のUSBログ削除完了: " + FilePath);
                        }

                        tcs.TrySetResult(true);
                    }
                    catch (Exception e)
                    {
                        Message?.Invoke("SQLite対応前のUSBログ取り込みエラー: " + e.ToString());
                        // Faults the returned task, so callers awaiting it see the same exception.
                        tcs.SetException(e);
                    }
                },
                TaskCreationOptions.LongRunning);

            return tcs.Task;
        }

        public virtual void Stop()
        {

        }

        /// <summary>
        /// Returns unsent rows (ManagerSent == 0), oldest OperationDateTime first. A non-negative
        /// maxItemNum caps the count: 3 with five matches gives the three oldest, and 0 gives none.
        /// A negative value returns all matches. With no SQLite file it returns an empty list
        /// before any connection is made. On a query error it reports through Message and returns
        /// whatever was collected before the error.
        /// </summary>
        public IEnumerable<T> GetLogList(int maxItemNum)
        {
            var result = new List<T>();

            if (!File.Exists(SqliteFilePath))
            {
                return result;
            }

            lock (_LockObj)
            {
                using (var connection = new SQLiteConnection(ConnectionString))
                {
                    using (var db = new DataContext(connection))
                    {
                        try
                        {
                            var table = db.GetTable<T>();
                            var query = table
                                .Where(item => item.ManagerSent == 0)
                                .OrderBy(item => item.OperationDateTime);

                            // Count() runs as its own query; the rows are then read by the loop or
                            // ToList.
                            if (query.Count() > 0)
                            {
                                if (maxItemNum >= 0)
                                {
                                    var index = 0;
                                    foreach (var item in query)
                                    {
                                        if (maxItemNum <= index) { break; }

                                        result.Add(item);
                                        index++;
                                    }
                                }
                                else
                                {
                                    result = query.ToList();
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            Message?.Invoke("GetLogList error: " + e.ToString());
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns rows with OperationDateTime strictly after startDatetime and, when endDatetime
        /// is given, strictly before it, whether sent or not, oldest first. maxItemNum, a missing
        /// file and errors are handled as in the other overload.
        /// </summary>
        public IEnumerable<T> GetLogList(DateTime startDatetime, int maxItemNum, DateTime? endDatetime = null)
        {
            var result = new List<T>();

            if (!File.Exists(SqliteFilePath))
            {
                return result;
            }

            lock (_LockObj)
            {
                using (var connection = new SQLiteConnection(ConnectionString))
                {
                    using (var db = new DataContext(connection))
                    {
                        try
                        {
                            var table = db.GetTable<T>();
                            var query = table
                                .Where(item => item.OperationDateTime > startDatetime && (endDatetime == null || item.OperationDateTime < endDatetime))
                                .OrderBy(item => item.OperationDateTime);

                            if (query.Count() > 0)
                            {
                                if (maxItemNum >= 0)
                                {
                                    var index = 0;
                                    foreach (var item in query)
                                    {
                                        if (maxItemNum <= index) { break; }

                                        result.Add(item);
                                        index++;
                                    }
                                }
                                else
                                {
                                    result = query.ToList();
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            Message?.Invoke("GetLogList error: " + e.ToString());
                        }
                    }
                }
            }

            return result;
        }
    }
}
