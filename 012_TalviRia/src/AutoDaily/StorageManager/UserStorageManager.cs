/*
 * Keeps the user settings and the received policy info as JSON text in a SQLite file, one table
 * per kind. Initialize sets the message sink, optionally the path, and creates the tables. The
 * typed Write and Read wrappers map their type to a table through GetTableName. Write serializes
 * and optionally encrypts; Read returns the newest row, decrypted and deserialized. Write, Read
 * and Delete all serialize on the instance's lockObj, and Delete prunes rows by their updated
 * time.
 */
using System;
using AutoDailyDevKit;
using adjson;
using System.Globalization;
using NorlaDor;
using TalviRia;
using Newtonsoft.Json;
using GlobalParams = AutoDailyDevKit.GlobalParams;

namespace AutoDaily.StorageManager
{
    /// <summary>
    /// ユーザ設定・ポリシー情報の保存管理
    /// </summary>
    public class UserStorageManager
    {
        /// <summary>
        /// Member names double as table names, both in the Initialize and Delete loops and in
        /// GetTableName, so renaming one points at a different table.
        /// </summary>
        protected enum TableName
        {
            UserSetting,
            PolicyInfo
        }
        #region 共通メンバ


        /// <summary>
        /// ロック用オブジェクト
        /// DateBaseManagerとは別オブジェクトを使うようにしているが、別DBなので気にしなくていいかも
        /// </summary>
        protected readonly object lockObj = new object();

        /// <summary>
        /// ロック用オブジェクト
        /// </summary>
        protected object LockObj
        {
            get { return this.lockObj; }
        }

        /// <summary>
        /// SQLiteファイルへのパス
        /// ユーザ領域のAppData下に保存する
        /// </summary>
        protected string userStoragePath = GlobalParams.UserStoragePath;
        /// <summary>
        /// SQLiteファイルへのパス
        /// ユーザ領域のAppData下に保存する
        /// </summary>
        public string UserStoragePath
        {
            get { return this.userStoragePath; }
        }

        /// <summary>
        /// Singleton&lt;UserStorageManager&gt; と同じインスタンス
        /// </summary>
        public static UserStorageManager Instance
        {
            // The lock and the storage path belong to each instance, so callers must share this
            // instance for their writes and reads to be serialized against each other.
            get { return Singleton<UserStorageManager>.Instance; }
        }

        /// <summary>
        /// SQLiteへの接続文字列取得
        /// </summary>
        protected string ConnectionString
        {
            // Rebuilt on every call from userStoragePath, so a path set by Initialize applies to
            // all later operations.
            get { return String.Format("Data Source={0};", this.UserStoragePath); }
        }


        /// <summary>
        /// メッセージ出力用アクション
        /// </summary>
        protected Action<string> Message = m => { Console.WriteLine(m); };

        #endregion

        /// <summary>
        /// データーベースの作成
        /// </summary>
        /// <param name="message">メッセージ出力</param>
        /// <param name="settingFolderPath">設定フォルダ</param>
        public void Initialize( Action<String> message, string settingFolderPath = null)
        {
            // Plain concatenation, so settingFolderPath needs its trailing separator; without the
            // argument the path stays GlobalParams.UserStoragePath.
            if (settingFolderPath != null) {
                userStoragePath = settingFolderPath + GlobalParams.UserStorageFileName;
            }

            this.Message = message;

            try
            {
                // Every table gets the same three columns. The try wraps the whole loop, so the
                // first failure skips the remaining tables and is only reported, not rethrown.
                foreach (var tableNameLiteral in Enum.GetNames(typeof(TableName)))
                {
                    string createTableCommand =
                        String.Format("CREATE TABLE {0}" +
                                      "(" +
                                                "id INTEGER PRIMARY KEY, " +
                                                "jsonText TEXT, " +
                                                "updated DATETIME NOT NULL" +
                                      ")",tableNameLiteral.ToString());
                    // ファイル無ければ作る
                    DatabaseManager.CreateTable(this.ConnectionString, tableNameLiteral.ToString(), createTableCommand);
                }
            }
            catch(Exception e)
            {
                Message?.Invoke(String.Format("Initialize : {0} {1}",e.Message,e.StackTrace));
            }
        }


        /// <summary>
        /// 書き込み(ユーザ設定)
        /// </summary>
        /// <param name="userSetting">保存対象オブジェクト</param>
        /// <returns>成否</returns>
        public bool WriteUserSetting( UserSettings userSetting )
        {
            return this.Write<UserSettings>( userSetting );
        }
        /// <summary>
        /// 書き込み(ポリシー情報)
        /// </summary>
        /// <param name="policyInfo">保存対象オブジェクト</param>
        /// <returns>成否</returns>
        public bool WritePolicyInfo( ReceivedInfo policyInfo )
        {
            return this.Write<ReceivedInfo>( policyInfo );
        }
        /// <summary>
        /// 書き込み(ポリシー情報)
        /// </summary>
        /// <param name="jsonText">保存対象データ</param>
        /// <returns>成否</returns>
        public bool WritePolicyInfo( string jsonText )
        {
            // Stores the given text as is in the PolicyInfo table; whether it parses as
            // ReceivedInfo is only found out by Read.
            return this.Write<ReceivedInfo>( jsonText );
        }
        /// <summary>
        /// データベースにデータを書き込む
        /// </summary>
        /// <param name="dataObject">書き込むデータ</param>
        /// <returns>処理結果</returns>
        protected bool Write<T>( T dataObject ) where T : class
        {
            string jsonText = "";
            // オブジェクトからjsonへの変換
            try
            {
                // A serialization failure is reported and returns false before the database is
                // touched.
                jsonText = JsonConvert.SerializeObject( dataObject );
            }
            catch ( Exception e )
            {
                Message( e.ToString() );
                return false;
            }
            
            return this.Write<T>(jsonText);

        }
        /// <summary>
        /// データベースにデータを書き込む
        /// </summary>
        /// <param name="jsonText">書き込むデータ</param>
        /// <returns>処理結果</returns>
        protected bool Write<T>(string jsonText) where T : class{
            // GetTableName runs outside any try, so a type other than UserSettings or ReceivedInfo
            // throws NotImplementedException to the caller instead of returning false.
            string tablename = this.GetTableName( typeof( T ) );

            Message("Write");
            Message(userStoragePath);
            Message(tablename);
            Message?.Invoke(String.Format("write json={0}", jsonText));

            lock ( this.lockObj )
            {
                try
                {
                    if ( GlobalParams.UseCipher )
                    {
                        // Encryption is applied to the serialized text before quoting, so the
                        // column holds the cipher text.
                        jsonText = StringUtility.EncryptString( jsonText, GlobalParams.FILE_PASSWORD );
                    }
                    // The id is always 1 and the statement is INSERT OR REPLACE, so each table
                    // keeps one row that every write replaces along with its updated time. Single
                    // quotes are doubled to stay inside the SQL literal: it's becomes it''s. With
                    // encryption off, a null text formats as an empty literal, which Read treats
                    // as no data. The en-US culture keeps the time text the same on every machine.
                    string commandText =
                        String.Format("INSERT OR REPLACE INTO "+
                                        "{0} "+
                                      "(id, jsonText,updated)" +
                                      " VALUES" +
                                      "('{1}', '{2}', '{3}')",
                                      tablename,
                                      1,
                                      jsonText == null ? null : jsonText.Replace( "'", "''" ),
                                      DateTime.Now.ToString( GlobalParams.DATE_TIME_SQLITE_FORMAT, new CultureInfo( "en-US" ) ) );

                    DatabaseManager.ExecuteNonQuery( this.ConnectionString, commandText );
                }
                catch ( Exception e )
                {
                    Message( e.ToString() );
                    return false;
                }
            }

            return true;
        }


        private string GetTableName( Type type )
        {
            if ( type == typeof( UserSettings ) )
            {
                return UserStorageManager.TableName.UserSetting.ToString();
            }
            else if ( type == typeof( ReceivedInfo ) )
            {
                return UserStorageManager.TableName.PolicyInfo.ToString();
            }
            else
            {
                throw new NotImplementedException( type.ToString() );
            }
        }

        /// <summary>
        /// 読み込み(ユーザ設定)
        /// </summary>
        /// <param name="readData">読み込めたならオブジェクトを返す</param>
        /// <returns></returns>
        public bool ReadUserSetting( out UserSettings readData )
        {
            return this.Read<UserSettings>( out readData );
        }
        /// <summary>
        /// 読み込み(ポリシー情報)
        /// </summary>
        /// <param name="readData">読み込めたならオブジェクトを返す</param>
        /// <returns></returns>
        public bool ReadPolicyInfo( out ReceivedInfo readData )
        {
            return this.Read<ReceivedInfo>( out readData );
        }
        /// <summary>
        /// データを読み込む
        /// </summary>
        /// <param name="readData">読み込めたならデータを返す</param>
        /// <returns>処理結果</returns>
        protected bool Read<T>(out T readData )
        {
            string jsonText = "";
            // As in Write, an unmapped type throws here, outside the try.
            string tablename = this.GetTableName( typeof( T ) );
            // 取得
            lock ( this.lockObj )
            {
                try
                {
                    // Picks the row with the newest updated value; with the single row Write
                    // keeps, that is the only row.
                    string command =
                        String.Format(
                            @"SELECT jsonText FROM {0} ORDER BY updated DESC LIMIT 1",
                            tablename );

                    // コマンド実行
                    DatabaseManager.GetRecord( this.ConnectionString, command,
                        (reader) =>
                        {
                            if ( reader.HasRows )
                            {
                                while ( reader.Read() )
                                {
                                    // Only the first row is used. A NULL column yields DBNull,
                                    // whose ToString is empty, so it counts as no data.
                                    jsonText = reader["jsonText"].ToString();
                                    break;
                                }
                            }
                        } );
                }
                catch ( Exception e )
                {
                    Message( e.ToString() );
                    readData = default( T );
                    return false;
                }
            }


            // Decryption and deserialization run after the lock is released; any failure there
            // also returns false with readData at its default.
            try
            {
                // No row, or an empty stored value, leaves jsonText empty, which is reported and
                // returns false.
                if ( jsonText.Equals( "" ) )
                {
                    Message( "jsonText = ''" );
                    readData = default( T );
                    return false;
                }

                // 暗号化有無
                if ( GlobalParams.UseCipher )
                {
                    jsonText = StringUtility.DecryptString( jsonText, GlobalParams.FILE_PASSWORD );
                }
                readData = JsonConvert.DeserializeObject<T>( jsonText );
            }
            catch ( Exception e )
            {
                Message( e.ToString() );
                readData = default( T );
                return false;
            }
            return true;
        }

        /// <summary>
        /// 過去データ削除
        /// </summary>
        /// <param name="daysBefore">現在の日付からこの日数以内は削除しない</param>
        public void Delete( int daysBefore )
        {
            Message( "Delete" );
            Message( userStoragePath );


            lock ( this.lockObj )
            {
                // The cutoff is midnight today minus daysBefore. With 3, rows updated before the
                // start of the day three days ago are removed and later ones stay; 0 removes
                // everything before today. Because Write keeps one row per table, a pruned table
                // makes the next Read return false.
                foreach ( var tablenameLiteral in Enum.GetNames( typeof( TableName ) ) )
                {
                    Message( tablenameLiteral );

                    // 現在時刻のdaysBefore前で削除
                    string command =
                        String.Format(
                            "DELETE FROM {0} WHERE updated < '{1}'",
                            tablenameLiteral,
                            DateTime.Now.Date.AddDays( -daysBefore ).ToString(
                                                    GlobalParams.YEAR_MONTH_DAY_SQLITE_FORMAT,
                                                    new CultureInfo( "en-US" ) ) );

                    // There is no try here, so a database error reaches the caller after the lock
                    // is released.
                    DatabaseManager.ExecuteNonQuery( this.ConnectionString, command );
                }
            }
        }
    }
}
