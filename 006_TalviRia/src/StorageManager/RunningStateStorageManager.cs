/*
 * Stores running-state results in an SQLite table, one row per check time, under a lock shared
 * with the base class. The create and insert statements are built once and cached. Add fills the
 * insert with the table name, a culture-fixed timestamp and the state. Remove runs the base
 * class's delete statement with the retention days and then compacts the file.
 */
using AutoDaily.StorageManager;
using AutoDailyDevKit;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace TalviRia.StorageManager
{
    /// <summary>
    /// 稼働状態監視情報ストレージマネージャー
    /// </summary>
    public class RunningStateStorageManager : BaseStorageManager<RunningStateInfo>
    {
        #region プロパティ

        /// <summary>
        /// Only settable from outside; the constructor fills it with FilteringSettings.Init().
        /// </summary>
        public FilteringSettings Settings { private get; set; }

        protected override string TableName { get; } = "RunningStateLog";

        private string _CreateTableQuery = null;
        /// <summary>
        /// Cached after the first read, with {0} replaced by the table name.
        /// </summary>
        protected override string CreateTableQuery
        {
            get
            {
                if (_CreateTableQuery != null)
                {
                    return _CreateTableQuery;
                }
                else
                {
                    var query = new StringBuilder();
                    query.AppendLine("CREATE TABLE {0}( ");
                    query.AppendLine("    id INTEGER PRIMARY KEY AUTOINCREMENT");
                    query.AppendLine("    , checkTime DATETIME UNIQUE NOT NULL");
                    query.AppendLine("    , state INTEGER");
                    // Add never sets this column, so each inserted row starts at 0.
                    query.AppendLine("    , managerSent INTEGER DEFAULT 0");
                    query.AppendLine(")");
                    query.AppendLine("");
                    _CreateTableQuery = string.Format(query.ToString(), TableName);
                    return _CreateTableQuery;
                }
            }
        }

        private string _AddQuery = null;
        /// <summary>
        /// Cached unformatted: {0} is the table, {1} the quoted check time and {2} the state, all
        /// filled in by Add.
        /// </summary>
        protected override string AddQuery
        {
            get
            {
                if (_AddQuery != null)
                {
                    return _AddQuery;
                }
                else
                {
                    var query = new StringBuilder();
                    // Because checkTime is UNIQUE, a second entry with the same time replaces the
                    // earlier row, which also resets managerSent to 0.
                    query.AppendLine("INSERT OR REPLACE ");
                    query.AppendLine("INTO {0}( ");
                    query.AppendLine("    checkTime");
                    query.AppendLine("    , state");
                    query.AppendLine(") ");
                    query.AppendLine("VALUES ( ");
                    query.AppendLine("    '{1}'");
                    query.AppendLine("    , {2}");
                    query.AppendLine(")");
                    query.AppendLine("");
                    _AddQuery = query.ToString();
                    return _AddQuery;
                }
            }
        }

        protected override string FilePath { get; } = GlobalParams.RunningStateLogFilePath;

        #endregion

        #region メソッド

        public RunningStateStorageManager()
        {
            Settings = FilteringSettings.Init();
        }

        public override void Add(RunningStateInfo info)
        {
            lock (_LockObj)
            {
                var settings = Settings;

                // The en-US culture keeps the timestamp text fixed whatever the machine's culture
                // is.
                var toSql = string.Format(AddQuery
                                        , TableName
                                        , info.OperationDateTime.ToString(GlobalParams.DATE_TIME_SQLITE_FORMAT, new CultureInfo("en-US"))
                                        , info.State
                                        );
                // A failed insert throws; the lock is still released as the exception leaves the
                // block.
                if (!DatabaseManager.ExecuteNonQuery(ConnectionString, toSql))
                {
                    throw new Exception("ログ情報追加エラー");
                }
            }
        }

        public override void AddAll(IEnumerable<RunningStateInfo> infos)
        {
            throw new NotImplementedException();
        }

        public override void Remove()
        {
            lock (_LockObj)
            {
                // The arguments fill RemoveQuery's placeholders with the table, the date column,
                // today's date and LogRetentionDays.
                var toSql = string.Format(RemoveQuery,
                                          TableName,
                                          "checkTime",
                                          DateTime.Now.Date.ToString(GlobalParams.YEAR_MONTH_DAY_SQLITE_FORMAT, new CultureInfo("en-US")),
                                          LogRetentionDays);
                DatabaseManager.ExecuteNonQuery(ConnectionString, toSql);
                // VACUUM rebuilds the SQLite file to give back space freed by the delete; neither
                // result is checked.
                DatabaseManager.ExecuteNonQuery(ConnectionString, "VACUUM");
            }
        }
        #endregion
    }
}
