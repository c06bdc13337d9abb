using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using TalviRia;

namespace AutoDaily.StorageManager
{
    /// <summary>
    /// サーバへ送れなかった接続中 Wi-Fi の情報 (WifiInfoLog)。送信できたら全件削除する。
    /// </summary>
    public class WifiInfoStorageManager : BaseStorageManager<WifiInfo>
    {
        private string _CreateTableQuery;
        private string _AddQuery;

        protected override string TableName { get; } = "WifiInfoLog";

        /// <summary>
        /// SQLite 対応前のログはない
        /// </summary>
        protected override string FilePath { get; } = "";

        protected override string CreateTableQuery
        {
            get
            {
                if (_CreateTableQuery != null)
                {
                    return _CreateTableQuery;
                }

                StringBuilder builder = new StringBuilder();
                builder.AppendLine("CREATE TABLE {0}( ");
                builder.AppendLine("    id INTEGER PRIMARY KEY AUTOINCREMENT");
                builder.AppendLine("    , dateTimeReceived DATETIME NOT NULL");
                builder.AppendLine("    , ssid TEXT NOT NULL");
                builder.AppendLine("    , bssid TEXT NOT NULL");
                builder.AppendLine("    , authentication INTEGER NOT NULL");
                builder.AppendLine("    , channel TEXT NOT NULL");
                builder.AppendLine("    , authString TEXT NOT NULL");
                builder.AppendLine("    , managerSent INTEGER DEFAULT 0");
                builder.AppendLine(")");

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
                builder.AppendLine("INSERT INTO {0}( ");
                builder.AppendLine("    dateTimeReceived, ssid, bssid, authentication, channel, authString");
                builder.AppendLine(") ");
                builder.AppendLine("VALUES ( @p0, @p1, @p2, @p3, @p4, @p5 )");

                _AddQuery = String.Format(builder.ToString(), TableName);

                return _AddQuery;
            }
        }

        public override void Add(WifiInfo info)
        {
            lock (_LockObj)
            {
                if (!DatabaseManager.ExecuteNonQuery(
                    ConnectionString
                    , AddQuery
                    , info.OperationDateTime.ToString(GlobalParams.DATE_TIME_SQLITE_FORMAT, new CultureInfo("en-US"))
                    , info.Ssid ?? ""
                    , info.Bssid ?? ""
                    , info.Authentication
                    , info.Channel ?? ""
                    , info.AuthString ?? ""))
                {
                    throw new Exception("ログ情報追加エラー");
                }
            }
        }

        public override void AddAll(IEnumerable<WifiInfo> infos)
        {
            foreach (var info in infos)
            {
                Add(info);
            }
        }

        /// <summary>
        /// 全件削除
        /// </summary>
        public override void Remove()
        {
            lock (_LockObj)
            {
                DatabaseManager.ExecuteNonQuery(ConnectionString, $"DELETE FROM {TableName}");
            }
        }
    }
}
