/*
 * Keeps SQLite tables in step with their CREATE statements, and holds default filter settings.
 * CreateTable compares a table's stored schema text with the wanted statement. On a change it
 * renames the old table to prev plus its name, creates the new table, copies the rows over by
 * position and drops the renamed copy. TableExist, TableChanged and ColumnExist read sqlite_master
 * through GetRecord, while schema changes and copies go through ExecuteNonQuery. Each call opens
 * and disposes its own connection, and failed statements are reported through the static Message
 * callback when it is set.
 */
using System;
using System.Linq;

using CALVETO.DevKit;

using System.Data.SQLite;
using System.Data.Common;

namespace TalviRia
{
    /// <summary>
    /// All members are static, and the only shared state is the Message callback.
    /// </summary>
    public class DatabaseManager
    {
        /// <summary>
        /// Receives error text. When it is null, errors are dropped silently and only the false
        /// return of ExecuteNonQuery shows them.
        /// </summary>
        public static Action<string> Message { get; set; }

        /// <summary>
        /// Returns at once when the table exists with the same schema text, and when the table does
        /// not exist only query is run. Example for table Notice with a new schema: rows of a
        /// leftover prevNotice are merged into Notice, Notice is renamed prevNotice, query creates
        /// Notice, the rows are copied back and prevNotice is dropped.
        /// </summary>
        public static void CreateTable(string connectionString, string tableName, string query)
        {
            // 프로시저 업데이트 예전 테이블 삭제하거나 길이가 달라져 예전테이블 삭제
            // 예전 테이블이 있는지 체크
            int count;
            bool bExistColumn = false;
            bool bExistTable = false;
            if (TableExist(connectionString, tableName, out count))
            {
                 // The comparison ignores letter case only, so spacing or quoting differences in
                 // query also count as a change and start the migration.
                 if (TableChanged(connectionString, tableName, query))
                 {
                    bExistTable = true;
                 }
                 else
                 {
                    return;
                 }
            }

            // 예전테이블 이름 변경
            string executeQuery;
            try
            {
                if (bExistTable)
                {
                    // A prev table still present here is left from a migration whose copy failed.
                    // Its rows are merged into the current table first, so that the rename below
                    // does not collide with it.
                    if (TableExist(connectionString, String.Format("prev{0}", tableName), out count))
                    {
                        bExistColumn = ColumnExist(connectionString, String.Format("prev{0}", tableName), "managerSent");
                        // ADD COLUMN appends managerSent as the last column of prev, so SELECT *
                        // lines up with the current table only when managerSent is its last column
                        // too.
                        if (ColumnExist(connectionString, String.Format("{0}", tableName), "managerSent") && !bExistColumn)
                        {
                            ExecuteNonQuery(connectionString, String.Format("ALTER TABLE prev{0} ADD COLUMN {1} INTEGER DEFAULT 0", tableName, "managerSent"));
                        }

                        // INSERT OR IGNORE skips rows that clash with a unique or primary key
                        // already present, keeping the current table's row.
                        executeQuery = String.Format("INSERT OR IGNORE INTO {0} SELECT * FROM prev{0}", tableName);
                        ExecuteNonQuery(connectionString, executeQuery);

                        executeQuery = String.Format("DROP TABLE prev{0}", tableName);
                        ExecuteNonQuery(connectionString, executeQuery);
                    }
                    // After the rename, the table name is free for query to create the new schema.
                    executeQuery = String.Format("ALTER TABLE {0} RENAME TO prev{0}", tableName);
                    ExecuteNonQuery(connectionString, executeQuery);
                }
            }
            catch (Exception ex)
            {
                if (Message != null)
                {
                    Message("Create Table error1: " + ex.ToString());
                }
            }

            // 테이블 생성
            ExecuteNonQuery(connectionString, query);
            try
            {
                // 예전테이블 데이터 옮기기
                if (bExistTable)
                {
                    // This check is repeated because prev now holds the table just renamed, whose
                    // columns may differ from the leftover handled above.
                    bExistColumn = ColumnExist(connectionString, String.Format("prev{0}", tableName), "managerSent");
                    if (ColumnExist(connectionString, String.Format("{0}", tableName), "managerSent") && !bExistColumn)
                    {
                        ExecuteNonQuery(connectionString, String.Format("ALTER TABLE prev{0} ADD COLUMN {1} INTEGER DEFAULT 0", tableName, "managerSent"));
                    }

                    executeQuery = String.Format("INSERT OR IGNORE INTO {0} SELECT * FROM prev{0}", tableName);
                    // When the copy fails, e.g. because the column counts differ, prev is kept
                    // with its rows.
                    if (!ExecuteNonQuery(connectionString, executeQuery))
                    {
                        // Returning here also skips the VACUUM.
                        return;
                    }

                    executeQuery = String.Format("DROP TABLE prev{0}", tableName);
                    ExecuteNonQuery(connectionString, executeQuery);

                    // database 빈 공간 최적화
                    executeQuery = String.Format("VACUUM");
                    // VACUUM rebuilds the database file, reclaiming the pages freed by the dropped
                    // table. It runs only after a successful copy.
                    ExecuteNonQuery(connectionString, executeQuery);
                }
            }
            catch (Exception ex)
            {
                if (Message != null)
                {
                    Message("Create Table error2: " + ex.ToString());
                }
            }
        }
        
        /// <summary>
        /// Errors are reported through Message and returned as false rather than thrown. The try
        /// blocks in CreateTable therefore mostly catch errors from GetRecord. values are bound to
        /// @p0, @p1, ... in order.
        /// </summary>
        public static bool ExecuteNonQuery(string connectionString, string query, params object[] values)
        {
            bool bSuccess = true;
            // A new connection is opened for each call and disposed on return, so separate calls
            // do not share a transaction.
            using (SQLiteConnection dbConn = new SQLiteConnection(connectionString))
            {
                try
                {
                    using (SQLiteCommand sqliteCmd = new SQLiteCommand(dbConn.OpenAndReturn()))
                    {
                        sqliteCmd.CommandText = query;
                        // Parameter names depend only on position, so the query must refer to @p0,
                        // @p1 and so on for the values it expects. An empty values array adds no
                        // parameters.
                        for (int i = 0; i < values.Length; i++)
                        {
                            sqliteCmd.Parameters.AddWithValue("@p" + i, values[i]);
                        }
                        sqliteCmd.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    if (Message != null)
                    {
                        Message("ExecuteNonQuery error: " + ex.Message + "\nQuery: " + query);
                    }
                    bSuccess = false;
                }
            }
            return bSuccess;
        }
        /// <summary>
        /// The name is matched case-insensitively against tbl_name for every table in
        /// sqlite_master. fieldCount is the reader's FieldCount for that sqlite_master query, and
        /// it stays 0 when no table matches.
        /// </summary>
        public static bool TableExist(string connectionString, string tableName, out int fieldCount)
        {
            bool bExistTable = false;
            fieldCount = 0;
            int tempFieldCount = 0;

            GetRecord(connectionString, "SELECT * FROM sqlite_master WHERE type='table'",
                        reader =>
                        {
                            while (reader.Read())
                            {
                                if (String.Compare(reader["tbl_name"].ToString(), tableName, true) == 0)
                                {
                                    // 필드 수 확인
                                    tempFieldCount = reader.FieldCount;
                                    bExistTable = true;
                                    // This return only leaves the lambda, stopping the scan at the
                                    // first match.
                                    return;
                                }
                            }
                        });

            // 필드 수 확인
            fieldCount = tempFieldCount;
            return bExistTable;
        }
        public static bool TableChanged(string connectionString, string tableName, string query)
        {
            bool bChangedTable = false;
            // The name is embedded as a quoted literal, which is why EscapeLiteral is applied.
            // Here SQLite's = on name does the match, not the case-insensitive compare used in
            // TableExist.
            GetRecord(connectionString, String.Format("SELECT sql FROM sqlite_master WHERE type='table' and name = '{0}'", EscapeLiteral(tableName)),
                           reader =>
                           {
                               while (reader.Read())
                               {
                                   if (String.Compare(reader["sql"].ToString(), query, true) != 0)
                                   {
                                       bChangedTable = true;
                                       return;
                                   }
                               }
                           });
            // Returns false when the table is missing, because the reader then yields no rows.
            return bChangedTable;
        }

        public static bool ColumnExist(string connectionString, string tableName, string columnName)
        {
            bool ColumnExist = false;
            GetRecord(connectionString, String.Format("SELECT sql FROM sqlite_master WHERE type='table' and name = '{0}'", EscapeLiteral(tableName)),
                           reader =>
                           {
                               while (reader.Read())
                               {
                                   // This is a substring test on the whole CREATE text. A column
                                   // whose name contains columnName, or a constraint that mentions
                                   // it, also counts as present.
                                   if (reader["sql"].ToString().Contains(columnName))
                                   {
                                       ColumnExist = true;
                                       return;
                                   }
                               }
                           });
            return ColumnExist;
        }

        private static string EscapeLiteral(string value)
        {
            // Null becomes empty, and each ' is doubled so the value cannot close the SQL literal.
            // For example, a'b becomes a''b.
            return (value ?? String.Empty).Replace("'", "''");
        }

        /// <summary>
        /// The reader is only valid inside the action, because the connection is disposed on
        /// return. Exceptions from open or query are passed to the caller. values are bound to
        /// @p0, @p1, ... in order.
        /// </summary>
        public static void GetRecord(string connectionString, string query, Action<SQLiteDataReader> action, params object[] values)
        {
            using (SQLiteConnection dbConn = new SQLiteConnection(connectionString))
            {
                // Unlike ExecuteNonQuery, this method does not catch failures from opening or
                // querying.
                dbConn.Open();

                //query문 담는다
                using (SQLiteCommand command = dbConn.CreateCommand())
                {
                    command.CommandText = query;
                    for (int i = 0; i < values.Length; i++)
                    {
                        command.Parameters.AddWithValue("@p" + i, values[i]);
                    }
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        // With a null action the query still runs, and the reader is then simply
                        // disposed.
                        if (action != null)
                        {
                            action(reader);
                        }
                    }
                }

                dbConn.Close();
            }
        }
    }

    public class FilteringSettings
    {
        public bool Filtering { get; set; }
        public string[] Hosts { get; set; }
        public string[] Keywords { get; set; }
        public EnumFilteringAction FilteringAction { get; set; }
        /// <summary>
        /// Defaults use empty arrays rather than null, so callers can loop over Hosts and Keywords
        /// without null checks. Filtering is off and the action is NO_ACTION.
        /// </summary>
        public static FilteringSettings Init()
        {
            return new FilteringSettings
            {
                Filtering = false,
                Hosts = new string[0],
                Keywords = new string[0],
                FilteringAction = EnumFilteringAction.NO_ACTION
            };
        }
    }
}
