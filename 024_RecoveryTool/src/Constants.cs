/*
 * Gathers the fixed names, registry value names and derived paths and URLs the recovery tool
 * relies on, grouped into nested static classes. Many members are methods rather than fields
 * because they read the machine's registry on every call through Utilities.Registry, so their
 * results follow the current registry state. The Application paths and URLs build on the Registry
 * getters: ProfilePath picks its folder from OemType, RecoveryFolderPath sits under InstallPath,
 * and the upload URL is assembled from the SSL flag, host, port and application name. Some static
 * fields call these getters in their initializers, so the first use of Application or File already
 * reads the registry.
 */
using RecoveryTool.Utilities;
using System;
using System.IO;

namespace RecoveryTool
{
    /// <summary>
    /// ユーティリティツールで使用する定数
    /// </summary>
    public static class Constants
    {
        #region アプリケーション固有の定数

        /// <summary>
        /// Paths, file names and server URLs for the application. recoveryToolLogFolderPath is
        /// computed once when the type initializes, from ProfilePath. OemType must therefore be
        /// readable at that moment, or the type fails to initialize.
        /// </summary>
        public static class Application
        {
            /// <summary>
            /// プロファイルフォルダパス（ %CommonApplicationData%\DorreMex\Eye247 or PasoLog）を戻す
            /// </summary>
            public static string ProfilePath()
            {
                // An OemType of 0 selects the first product folder and any other value selects the
                // second. The trailing backslash lets callers append a file name directly. OemType
                // throws when its value is absent, so this method throws too.
                return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "DorreMex", Constants.Registry.OemType() == 0 ? "Eye247" : "PasoLog") + @"\";
            }

            /// <summary>
            /// アプリケーションの復元手段を示すフォルダ名。
            /// ユーティリティツールからアプリケーションのエラー発生時にリカバリーする。
            /// </summary>
            public static readonly string recoveryFolder = "Recovery";

            /// <summary>
            /// サビスに導入・操作するフォルダ名。
            /// ユーティリティツールからサビスのエラー発生時にリカバリーする。
            /// </summary>
            public static readonly string serviceFolder = "Service";

            /// <summary>
            /// アプリケーション報告メールのファイル名。
            /// </summary>
            public static readonly string appMain = "CALVETO.MainApp";

            /// <summary>
            /// サービス報告メールのファイル名。
            /// </summary>
            public static readonly string appService = "CALVETO.Service";

            /// <summary>
            /// サービス報告メールのファイル名。
            /// </summary>
            public static readonly string appServiceMonitor = "CALVETO.Service.Monitor";

            /// <summary>
            /// アプリケーション報告メールのファイル名。
            /// </summary>
            public static readonly string appMainExe = appMain + Constants.File.extensionExe;

            /// <summary>
            /// Log保管のデフォルトパス
            /// </summary>
            public static readonly string logFolderPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Gardalix", "PasoLog", "Logs") + @"\";

            /// <summary>
            /// RecoveryToolLog保管のデフォルトパス
            /// </summary>
            public static readonly string recoveryToolLogFolderPath = System.IO.Path.Combine(ProfilePath(), "Logs") + @"\";

            /// <summary>
            /// 復元ファイルを格納しているフォルダの
            /// </summary>
            public static readonly string recoveryDownloadUrlBasePath = @"eye247/recovery/";
            /// <summary>
            /// Gives the download base URL. A TestDownloadServer value in the machine key wins and
            /// is returned exactly as stored, so it must carry its own scheme and trailing slash.
            /// Otherwise a fixed HTTPS host on port 443 is combined with
            /// recoveryDownloadUrlBasePath.
            /// </summary>
            public static string RecoveryDownloadUrl()
            {
                string testServer;
                if (RecoveryTool.Utilities.Registry.GetValue(Constants.Registry.keyTestDownloadServer, RecoveryTool.Utilities.Registry.Subkey.LocalMachine, out testServer))
                {
                    // テスト運用先のサーバーに変更 (URLの入力は http(s)://xxxxx/gardalix/recovery/までを入れる)
                    return testServer;
                }
                else
                {
                    // 完成版
                    UriBuilder uriBuilder = new UriBuilder("https", @"eyedl.example", 443, recoveryDownloadUrlBasePath);
                    return uriBuilder.Uri.ToString();
                }
            }

            /// <summary>
            /// ユーティリティツールを存在させているフォルダパスを戻す
            /// </summary>
            public static string RecoveryFolderPath()
            {
                // InstallPath is read on every call, so a registry change is seen without a
                // restart. Path.Combine supplies the separator between the two parts.
                return System.IO.Path.Combine(Constants.Registry.InstallPath(), recoveryFolder);
            }

            /// <summary>
            /// Form field names that FileUpload gives to the account ID, client key, timestamp and
            /// auth key parts of the multipart request.
            /// </summary>
            public static readonly string uploadParamAccountId = "accountId";
            public static readonly string uploadParamClientKey = "clientKey";
            public static readonly string uploadParamDateTime = "dateTime";
            public static readonly string uploadParamAuthKey = "authKey";
            /// <summary>
            /// Last path segment of the upload URL, appended after LogCollectUploadUrlBasePath.
            /// </summary>
            public static readonly string logCollectUploadUrlAction = @"postLog";

            // Uploadパスは構築時に接続状態が変動する可能性があるため関数化
            public static string LogCollectUploadUrlBasePath()
            {
                // AppName is read from the machine key at each call. A missing value makes
                // GetValue throw rather than produce an empty segment.
                return $"{Constants.Registry.AppName()}/ClientConnection/";
            }

            /// <summary>
            /// ログ収集のアップロード先URLを戻す
            /// </summary>
            public static string LogCollectUploadUrl()
            {
                // テストサーバー指定があるばあい
                string testServer;
                // A TestUploadServer value that exists and is a string replaces the whole URL,
                // action included. A missing value, or one of another type, falls through to the
                // built URL because the out overload turns both failures into false.
                if (RecoveryTool.Utilities.Registry.GetValue(Constants.Registry.keyTestUploadServer, RecoveryTool.Utilities.Registry.Subkey.LocalMachine, out testServer))
                {
                    // テスト運用先のサーバーに変更 (URLの入力は http(s)://xxxxx/eye247/ClientConnection/まで入力)
                    return testServer;
                }
                else
                {
                    // 完成版
                    UriBuilder uriBuilder = new UriBuilder((Constants.Registry.ConnectBySsl() == 1 ? "https" : "http"), Constants.Registry.Host(), Constants.Registry.Port(), LogCollectUploadUrlBasePath() + logCollectUploadUrlAction);
                    return uriBuilder.Uri.ToString();
                }
            }

            /// <summary>
            /// Command-line modes recognised by ValueOfArguments. None is the fallback for empty or
            /// unrecognised input.
            /// </summary>
            public enum Arguments
            {
                // ログ収集
                LogCollect,
                // アップデート
                UpdateCheck,
                // なし
                None
            }

            /// <summary>
            /// メインアプリケーションアップデートのオプション（リカバリー）
            /// </summary>
            public static readonly string updatorOptionRecovery = "/recovery";

            /// <summary>
            /// ダウンロードリストの区切り文字
            /// </summary>
            public static readonly char downloadListDelimiter = ',';

            /// <summary>
            /// Argument から列挙体へ置換
            /// </summary>
            public static Arguments ValueOfArguments(string value)
            {
                // Stays None for null, empty or unmatched input.
                Arguments e = Arguments.None;
                if (!string.IsNullOrEmpty(value))
                {
                    // Drops the first character, the option prefix, and lowercases the rest, so
                    // "/LogCollect" and "-logcollect" both become "logcollect". A one-character
                    // argument leaves an empty string that matches no name.
                    string temp = value.Substring(1).ToLower();
                    string[] names = Enum.GetNames(typeof(Arguments));
                    foreach (string check in names)
                    {
                        // The comparison is case-insensitive because both sides are lowercased.
                        // Enum.Parse then receives the exact declared name, so the parse cannot
                        // fail.
                        if (check.ToLower().Equals(temp))
                        {
                            e = (Arguments)Enum.Parse(typeof(Arguments), check);
                            break;
                        }
                    }
                }
                return e;
            }

        }
        #endregion

        #region レジストリの保管場所

        /// <summary>
        /// Getters for values under the machine key at localMachinePath. Each call opens the key
        /// and reads it afresh. A call throws when the key or value is missing, or when the stored
        /// type differs from the requested one: int for DWORD values, string for string values.
        /// </summary>
        public static class Registry
        {
            /// <summary>
            /// プロファイル ID %ProgramFiles(x86)%\Gardalix\PasoLog に場所を戻す
            /// </summary>
            public static string InstallPath()
            {
                return RecoveryTool.Utilities.Registry.GetValue<string>(keyCurrent, RecoveryTool.Utilities.Registry.Subkey.LocalMachine);
            }

            /// <summary>
            /// アカウントIDの値を戻す
            /// </summary>
            public static string AccountId()
            {
                return RecoveryTool.Utilities.Registry.GetValue<string>(keyAccountId, RecoveryTool.Utilities.Registry.Subkey.LocalMachine);
            }

            /// <summary>
            /// クライアントキーの値を戻す
            /// </summary>
            public static string ClientKey()
            {
                return RecoveryTool.Utilities.Registry.GetValue<string>(keyClientKey, RecoveryTool.Utilities.Registry.Subkey.LocalMachine);
            }

            /// <summary>
            /// プロキシ認証情報の値を戻す
            /// </summary>
            public static int ProxyCretification()
            {
                return RecoveryTool.Utilities.Registry.GetValue<int>(keyProxyCretification, RecoveryTool.Utilities.Registry.Subkey.LocalMachine);
            }

            /// <summary>
            /// プロキシアドレスの値を戻す
            /// </summary>
            public static string ProxyAddress()
            {
                return RecoveryTool.Utilities.Registry.GetValue<string>(keyProxyAddress, RecoveryTool.Utilities.Registry.Subkey.LocalMachine);
            }

            /// <summary>
            /// プロキシポートの値を戻す
            /// </summary>
            public static int ProxyPort()
            {
                return RecoveryTool.Utilities.Registry.GetValue<int>(keyProxyPort, RecoveryTool.Utilities.Registry.Subkey.LocalMachine);
            }

            /// <summary>
            /// プロキシユーザーの値を戻す
            /// </summary>
            public static string ProxyUser()
            {
                return RecoveryTool.Utilities.Registry.GetValue<string>(keyProxyUser, RecoveryTool.Utilities.Registry.Subkey.LocalMachine);
            }

            /// <summary>
            /// プロキシパスワードの値を戻す
            /// </summary>
            public static string ProxyPassword()
            {
                return RecoveryTool.Utilities.Registry.GetValue<string>(keyProxyPassword, RecoveryTool.Utilities.Registry.Subkey.LocalMachine);
            }

            /// <summary>
            /// Sslを使うかどうかの値を戻す
            /// </summary>
            public static int ConnectBySsl()
            {
                // Only the value 1 switches LogCollectUploadUrl to https; 0 or any other number
                // means http.
                return RecoveryTool.Utilities.Registry.GetValue<int>(keyConnectBySsl, RecoveryTool.Utilities.Registry.Subkey.LocalMachine);
            }

            /// <summary>
            /// コンソールホストの値を戻す
            /// </summary>
            public static string Host()
            {
                return RecoveryTool.Utilities.Registry.GetValue<string>(keyHost, RecoveryTool.Utilities.Registry.Subkey.LocalMachine);
            }

            /// <summary>
            /// ポートの値を戻す
            /// </summary>
            public static int Port()
            {
                return RecoveryTool.Utilities.Registry.GetValue<int>(keyPort, RecoveryTool.Utilities.Registry.Subkey.LocalMachine);
            }

            /// <summary>
            /// OEM判定（EYE247AM/PASOLOG）
            /// </summary>
            public static int OemType()
            {
                // Read as int, so the value must be stored as a DWORD. Application.ProfilePath
                // treats 0 as one product and anything else as the other.
                return RecoveryTool.Utilities.Registry.GetValue<int>(keyOemType, RecoveryTool.Utilities.Registry.Subkey.LocalMachine);
            }

            /// <summary>
            /// アプリケーション名をレジストリから戻す
            /// </summary>
            public static string AppName()
            {
                return RecoveryTool.Utilities.Registry.GetValue<string>(keyAppName, RecoveryTool.Utilities.Registry.Subkey.LocalMachine);
            }

            /// <summary>
            /// パソログのレジストリパス（current user）
            /// </summary>
            public static readonly string currentUserPath = "SOFTWARE" + @"\Gardalix\PasoLog\Settings";

            public static readonly string keyCurrent = "";
            public static readonly string keyAccountId = "accountId";
            public static readonly string keyClientKey = "clientKey";
            public static readonly string keyProxyMode = "proxyMode";
            public static readonly string keyProxyCretification = "proxyCretification";
            public static readonly string keyProxyAddress = "proxyAddress";
            public static readonly string keyProxyPort = "proxyPort";
            public static readonly string keyProxyUser = "proxyUser";
            public static readonly string keyProxyPassword = "proxyPassword";
            public static readonly string keyConnectBySsl = "connectBySsl";
            public static readonly string keyHost = "host";
            public static readonly string keyPort = "port";
            public static readonly string keyAppName = "appName";

            /// <summary>
            /// パソログのレジストリパス（Local Machine）
            /// </summary>
            public static readonly string localMachinePath = string.Format(@"SOFTWARE{0}\{1}\{2}", Environment.Is64BitOperatingSystem ? @"\Wow6432Node" : "", "Gardalix", "PasoLog");

            /// <summary>
            /// Optional server overrides, read through the out overload, so when they are absent
            /// the built-in server URLs are used.
            /// </summary>
            public static readonly string keyTestDownloadServer = "TestDownloadServer";
            public static readonly string keyTestUploadServer = "TestUploadServer";
            public static readonly string keyOemType = "OemType";
        }
        #endregion

        #region ファイル

        public static class File
        {
            /// <summary>
            /// 圧縮ファイルのパスワード
            /// </summary>
            public static readonly string zipPassword = "<ZIP_PASSWORD>";
            /// <summary>
            /// 解凍ファイルのパスワード
            /// </summary>
            public static readonly string unzipPassword = "<ZIP_PASSWORD>";
            public static readonly string extensionZip = ".zip";
            public static readonly string extensionDll = ".dll";
            public static readonly string extensionExe = ".exe";
            public static readonly string extensionLog = ".log";

            /// <summary>
            /// updateTool公開側のダウンロードリストテキスト名
            /// </summary>
            public static readonly string downloadList = "downloadList.txt";

            /// <summary>
            /// Computed once at type initialization from ProfilePath, so it reflects the OemType
            /// read at that moment.
            /// </summary>
            public static readonly string recoveryInfoFilePath = System.IO.Path.Combine(Application.ProfilePath(), "recoveryInfo.xml");
            public static readonly string recoveryInfoXmlRoot = "recoveryInfo";
            public static readonly string recoveryInfoKeyDate = "date";
            public static readonly string recoveryInfoKeyVersion = "version";

            /// <summary>
            /// ダウンロードリストの列挙子
            /// </summary>
            public enum DownloadListInfo
            {
                /// <summary>
                /// Members take the values 0 to 3 in declaration order, so reordering them changes
                /// each member's number.
                /// </summary>
                FileName,
                Hash,
                FileSize,
                Version
            }

        }
        #endregion

        #region ログ

        public static class Log
        {
            /// <summary>
            /// Logger name that LogCollect.Process passes to log4net's LogManager.GetLogger.
            /// </summary>
            public static readonly string recoveryLogger = "RecoveryLogger";
        }
        #endregion
    }
}
