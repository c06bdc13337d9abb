/*
 * Stores administrator messages in a SQLite table named AdminMessage, in the file given by
 * StorageManageHelper. The class plugs into BaseStorageManager through overridden properties for
 * the path, table name, create query and insert query. Writes fill cached SQL text templates with
 * String.Format and run them through DatabaseManager.ExecuteNonQuery. Reads map rows to
 * AdminMessage objects through LINQ to SQL. Every operation runs under the base class's _LockObj,
 * so adds, updates, removals and reads from different threads take turns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.Linq;
using System.Data.SQLite;
using System.Data.Linq.Mapping;
using System.Globalization;
using System.Windows;
using AutoDaily;
using AutoDailyDevKit;
using TalviRia;

namespace AutoDaily.StorageManager
{
    public class AdminMessageStorageManager : BaseStorageManager<AdminMessage>, IManager
    {
        #region Variables
        /// <summary>
        /// Caches for the three SQL templates; each property builds its text once, on first use.
        /// </summary>
        private string _CreateTableQuery;
        private string _AddQuery;
        private string _UpdateQuery;
        #endregion Variables

        #region Properties
        #region Overrided Properties
        protected override string FilePath
        {
            get
            {
                return StorageManageHelper.AdminMessageDatabaseFilePath;
            }
        }

        protected override string CreateTableQuery
        {
            get
            {
                if (_CreateTableQuery != null)
                {
                    return _CreateTableQuery;
                }

                // Unlike the other templates, this one has the table name formatted in once, so
                // the cached text is final. Because dateTimeReceived is UNIQUE, two messages with
                // the same received time cannot both be stored.
                StringBuilder builder = new StringBuilder();

                // テーブル作成クエリ構文
                builder.AppendLine("CREATE TABLE {0}( ");
                builder.AppendLine("    id INTEGER PRIMARY KEY");
                builder.AppendLine("    , dateTimeReceived DATETIME UNIQUE NOT NULL");
                builder.AppendLine("    , title TEXT");
                builder.AppendLine("    , message TEXT");
                builder.AppendLine("    , messageConfirmed INTEGER");
                builder.AppendLine("    , dateTimeConfirmed DATETIME NOT NULL");
                builder.AppendLine("    , fileUrl TEXT");
                builder.AppendLine("    , fileName TEXT");
                builder.AppendLine("    , sender TEXT");
                builder.AppendLine("    , managerSent INTEGER DEFAULT 0");
                builder.AppendLine(")");
                builder.AppendLine("");

                _CreateTableQuery = String.Format(builder.ToString(), TableName);

                return _CreateTableQuery;
            }
        }

        protected override string AddQuery
        {
            get
            {
                if (_AddQuery != null)
                {
                    return _AddQuery;
                }

                StringBuilder builder = new StringBuilder();

                // With INSERT OR REPLACE, a row whose id or dateTimeReceived already exists is
                // deleted and the new row is inserted. managerSent is not listed, so the new row
                // gets its default of 0.
                builder.AppendLine("INSERT OR REPLACE ");
                builder.AppendLine("INTO {0}( ");
                builder.AppendLine("    id");
                builder.AppendLine("    , dateTimeReceived");
                builder.AppendLine("    , title");
                builder.AppendLine("    , message");
                builder.AppendLine("    , messageConfirmed");
                builder.AppendLine("    , dateTimeConfirmed");
                builder.AppendLine("    , fileUrl");
                builder.AppendLine("    , fileName");
                builder.AppendLine("    , sender");
                builder.AppendLine(") ");
                builder.AppendLine("VALUES ( ");
                // Placeholders {1} to {9} follow the column order above. {0} stays in the cached
                // text and is filled with TableName on each call. Only {5} (messageConfirmed) is
                // unquoted, because it receives the number 1 or 0.
                builder.AppendLine("    '{1}'");            // to string
                builder.AppendLine("    , '{2}'");          // to string
                builder.AppendLine("    , '{3}'");          // to string
                builder.AppendLine("    , '{4}'");         // to string
                builder.AppendLine("    , {5}");
                builder.AppendLine("    , '{6}'");
                builder.AppendLine("    , '{7}'");
                builder.AppendLine("    , '{8}'");
                builder.AppendLine("    , '{9}'");
                builder.AppendLine(")");
                builder.AppendLine("");

                _AddQuery = builder.ToString();

                return _AddQuery;
            }
        }

        private string UpdateQuery
        {
            get
            {
                if (_UpdateQuery != null)
                {
                    return _UpdateQuery;
                }

                StringBuilder builder = new StringBuilder();

                builder.AppendLine("UPDATE {0} ");
                builder.AppendLine("SET");
                // {1} is the confirmed flag and {2} the confirmation time; {3} selects the row by
                // id.
                builder.AppendLine("    messageConfirmed = {1}");
                builder.AppendLine("    , dateTimeConfirmed = '{2}' ");
                builder.AppendLine("WHERE");
                builder.AppendLine("    id = '{3}'");
                builder.AppendLine("");

                _UpdateQuery = builder.ToString();

                return _UpdateQuery;
            }
        }

        /// <summary>
        /// Fills {0} in every query in this class.
        /// </summary>
        protected override string TableName { get; } = "AdminMessage";

        #endregion Overrided Properties
        #endregion Properties

        #region Constructors
        public AdminMessageStorageManager() : base()
        {
        }
        #endregion Constructors

        #region Overrided Methods
        public override void Add(AdminMessage info)
        {
            lock (_LockObj)
            {
                // Single quotes are doubled, so the value it's becomes 'it''s' inside the SQL
                // literal. Because Replace is called on them, Title, Message, FileUrl, FileName
                // and Sender must not be null. Both times use the SQLite format under en-US, so
                // the text does not depend on the user's culture.
                var query = String.Format(
                    AddQuery
                    , TableName
                    , info.Id
                    , info.OperationDateTime.ToString(GlobalParams.DATE_TIME_SQLITE_FORMAT, new CultureInfo("en-US"))
                    , info.Title.Replace("'", "''")
                    , info.Message.Replace("'", "''")
                    , (info.MessageConfirmed) ? 1 : 0
                    , info.DateTimeConfirmed.ToString(GlobalParams.DATE_TIME_SQLITE_FORMAT, new CultureInfo("en-US"))
                    , info.FileUrl.Replace("'", "''")
                    , info.FileName.Replace("'", "''")
                    , info.Sender.Replace("'", "''")
                    );

                var result = DatabaseManager.ExecuteNonQuery(ConnectionString, query);

                if(result == true)
                {
                    return;
                }

                // A false result from ExecuteNonQuery becomes an exception, so callers learn that
                // the row was not written.
                throw new Exception("ログ情報追加エラー");
            }
        }

        public override void AddAll(IEnumerable<AdminMessage> infos)
        {
            // Each Add takes the lock separately. An exception stops the loop with the earlier
            // messages already stored, and an empty sequence writes nothing.
            foreach (var info in infos)
            {
                Add(info);
            }
        }

        public override void Remove()
        {
            lock (_LockObj)
            {
                // RemoveQuery comes from the base class. It is filled with the table, the
                // dateTimeReceived column, today's date at midnight in year-month-day form, and
                // 30.
                var query = String.Format(
                    RemoveQuery
                    , TableName
                    , "dateTimeReceived"
                    , DateTime.Now.Date.ToString(GlobalParams.YEAR_MONTH_DAY_SQLITE_FORMAT, new CultureInfo("en-US"))
                    , 30
                    );

                DatabaseManager.ExecuteNonQuery(ConnectionString, query);

                // VACUUM rebuilds the database file after the removal so that free pages are
                // returned. The results of both statements are ignored.
                DatabaseManager.ExecuteNonQuery(ConnectionString, "VACUUM");
            }
        }
        #endregion Overrided Methods

        public IEnumerable<AdminMessage> GetAdminMessageInfoList()
        {
            List<AdminMessage> returnList = new List<AdminMessage>();
            lock (_LockObj)
            {
                using (SQLiteConnection conn = new SQLiteConnection(ConnectionString))
                {
                    try
                    {
                        // The whole table is read into the list, with each row mapped to an
                        // AdminMessage by LINQ to SQL.
                        DataContext dc = new DataContext(conn);

                        var table = dc.GetTable<AdminMessage>();
                        var query = from item in table select item;

                        foreach (AdminMessage item in query)
                        {
                            returnList.Add(item);
                        }
                    }
                    catch (Exception ex)
                    {
                        // On error the message is shown only while the tray icon is visible.
                        // Instead of throwing, the method returns the list gathered so far, which
                        // may be empty.
                        if (GlobalSettings.User.HideTaskTrayIcon != true)
                        {
                            MessageBox.Show(ex.Message, GlobalParams.ProductName);
                        }
                    }
                }
            }

            return returnList;
        }

        /// <summary>
        /// Marks one message as read by setting messageConfirmed to 1 and storing the given time.
        /// Unlike in Add, the result is not checked.
        /// </summary>
        public void Confirmed(Int64 id, DateTime dateTimeConfirmed)
        {
            lock (_LockObj)
            {
                var query = String.Format(
                    UpdateQuery
                    , TableName
                    , 1
                    , dateTimeConfirmed.ToString(GlobalParams.DATE_TIME_SQLITE_FORMAT, new CultureInfo("en-US"))
                    , id
                    );

                DatabaseManager.ExecuteNonQuery(ConnectionString, query);
            }
        }

        /// <summary>
        /// The explicit IManager.Start forwards to the base Start, so callers using the interface
        /// get the base behavior.
        /// </summary>
        void IManager.Start()
        {
            base.Start();
        }
    }
}
