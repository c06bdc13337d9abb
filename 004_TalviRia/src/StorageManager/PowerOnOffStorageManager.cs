/*
 * Stores power on and off entries in an SQLite table named PowerOnOffLog, one row per operation
 * time, and deletes rows older than the retention period. The base class supplies the connection,
 * the lock, RemoveQuery and LogRetentionDays. This class supplies the table layout and the insert
 * statement, and each Add or Remove runs under _LockObj.
 */
using AutoDaily.StorageManager;
using AutoDailyDevKit;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace TalviRia.StorageManager
{
    public class PowerOnOffStorageManager
        : BaseStorageManager<PowerOnOffInfo>
    {
        public FilteringSettings Settings { private get; set; }
        /// <summary>
        /// Built once with the table name filled into {0} and then cached; later reads return the
        /// cached text.
        /// </summary>
        private string _CreateTableQuery = null;
        protected override string CreateTableQuery
        {
            get
            {
                if( this._CreateTableQuery != null )
                {
                    return this._CreateTableQuery;
                }

                StringBuilder t_SB = new StringBuilder();

                t_SB.AppendLine( "CREATE TABLE {0}( " );
                t_SB.AppendLine( "    id INTEGER PRIMARY KEY AUTOINCREMENT" );
                // Because operationDateTime is UNIQUE, the INSERT OR REPLACE below replaces a row
                // with the same time instead of adding a second one.
                t_SB.AppendLine( "    , operationDateTime DATETIME UNIQUE NOT NULL" );
                t_SB.AppendLine( "    , type INTEGER" );
                t_SB.AppendLine( "    , managerSent INTEGER DEFAULT 0" );
                t_SB.AppendLine( ")" );
                t_SB.AppendLine( "" );

                this._CreateTableQuery = string.Format( t_SB.ToString(), this.TableName );

                return this._CreateTableQuery;
            }
        }

        private string _AddQuery = null;
        /// <summary>
        /// Cached unformatted: {0} is the table name, {1} the quoted date text and {2} the numeric
        /// type, all filled in on each call to Add.
        /// </summary>
        protected override string AddQuery
        {
            get
            {
                if( this._AddQuery != null )
                {
                    return this._AddQuery;
                }

                StringBuilder t_SB = new StringBuilder();

                // On a time conflict SQLite deletes the old row and inserts a new one, so that row
                // gets a new id and managerSent goes back to its default of 0.
                t_SB.AppendLine( "INSERT OR REPLACE " );
                t_SB.AppendLine( "INTO {0}( " );
                t_SB.AppendLine( "    operationDateTime" );
                t_SB.AppendLine( "    , type" );
                t_SB.AppendLine( ") " );
                t_SB.AppendLine( "VALUES ( " );
                t_SB.AppendLine( "    '{1}'" );
                t_SB.AppendLine( "    , {2}" );
                t_SB.AppendLine( ")" );
                t_SB.AppendLine( "" );

                this._AddQuery = t_SB.ToString();

                return this._AddQuery;
            }
        }

        protected override string TableName { get; } = "PowerOnOffLog";
        protected override string FilePath { get; } = GlobalParams.PowerOnOffLogFilePath;

        public PowerOnOffStorageManager()
        {
            this.Settings = FilteringSettings.Init();
        }

        public override void Add( PowerOnOffInfo info )
        {
            lock( this._LockObj )
            {
                string t_Query = string.Format(
                    this.AddQuery
                    , this.TableName
                    , info.OperationDateTime.ToString( GlobalParams.DATE_TIME_SQLITE_FORMAT, new CultureInfo( "en-US" ) )
                    , info.Type
                );

                bool t_IsOK = DatabaseManager.ExecuteNonQuery( this.ConnectionString, t_Query );

                // A failed insert throws, so the caller sees the error instead of a silently
                // dropped entry.
                if( !t_IsOK )
                {
                    throw new Exception( "ログ情報追加エラー" );
                }
            }
        }

        public override void AddAll( IEnumerable<PowerOnOffInfo> infos )
        {
            throw new NotImplementedException();
        }

        public override void Remove()
        {
            lock( this._LockObj )
            {
                // The arguments are the table, the date column, today's date and LogRetentionDays,
                // placed into the base class's RemoveQuery.
                string t_Query = string.Format(
                    this.RemoveQuery
                    , this.TableName
                    , "operationDateTime"
                    , DateTime.Now.Date.ToString( GlobalParams.YEAR_MONTH_DAY_SQLITE_FORMAT, new CultureInfo( "en-US" ) )
                    , this.LogRetentionDays
                );

                DatabaseManager.ExecuteNonQuery( this.ConnectionString, t_Query );

                // VACUUM runs after every removal to shrink the database file.
                DatabaseManager.ExecuteNonQuery( this.ConnectionString, "VACUUM" );
            }
        }
    }
}
