using System;
using System.IO;
using System.Reflection;

namespace AutoDailyDevKit
{
    /// <summary>
    /// 共通の定数とパス。フォルダのパスはファイル名を連結するので必ず "\" で終わる。
    /// </summary>
    public static class GlobalParams
    {
        public static readonly string ProductName = "PasoLog";

        #region レジストリ
        /// <summary>
        /// HKLM 以下のサーバ設定のパス (017 が書き込み、024 が読み込む)
        /// </summary>
        public static readonly string REG_PATH = @"SOFTWARE\Gardalix\PasoLog";
        public static readonly string CLIENT_KEY = "clientKey";
        public static readonly string CLOUD = "Cloud";

        public static OemType OemType
        {
            get { return CommonFunc.ReadFromReg<OemType>("OemType"); }
        }
        #endregion

        #region サーバ
        /// <summary>
        /// {0} スキーム, {1} ホスト, {2} ポート, {3} アプリケーション名
        /// </summary>
        public static readonly string CLIENT_CONNECTION_URL = "{0}://{1}:{2}/{3}/ClientConnection/";

        public static string ServerUrl
        {
            get { return CommonFunc.GetClientConnectionUrl(); }
        }

        /// <summary>
        /// 更新ファイルの取得元。テスト用のホストとパスがレジストリにあればそちらを使う。
        /// </summary>
        public static string UpdatePath
        {
            get
            {
                var host = CommonFunc.UpdateTestHostName;
                var path = CommonFunc.UpdateTestPath;
                return $"https://{(string.IsNullOrEmpty(host) ? "eyedl.example" : host)}/{(string.IsNullOrEmpty(path) ? "pasolog/update/" : path)}";
            }
        }
        #endregion

        #region 暗号化
        public static readonly bool UseCipher = true;
        public static readonly string FILE_PASSWORD = "<FILE_PASSWORD>";
        public static readonly string XOR_ENCRYPTION_KEY = "<XOR_ENCRYPTION_KEY>";
        public static readonly string UpdatePassword = "<ZIP_PASSWORD>";
        #endregion

        #region 日時の書式
        public static readonly string DATE_TIME_FORMAT = "yyyy/MM/dd HH:mm:ss";
        public static readonly string DATE_TIME_FORMAT2 = "yyyyMMddHHmmss";
        public static readonly string DATE_TIME_SQLITE_FORMAT = "yyyy-MM-dd HH:mm:ss";
        public static readonly string YEAR_MONTH_DAY_SQLITE_FORMAT = "yyyy-MM-dd";
        #endregion

        #region パス
        /// <summary>
        /// ユーザーの LocalAppData からの相対パス
        /// </summary>
        public static readonly string RELATIVE_PATH = @"Gardalix\PasoLog\";

        public static string SettingFolderPath
        {
            get { return CreateFolder(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\" + RELATIVE_PATH); }
        }

        public static string LogFolderPath
        {
            get { return CreateFolder(SettingFolderPath + @"Logs\"); }
        }

        public static string TempPath
        {
            get { return CreateFolder(SettingFolderPath + @"Temp\"); }
        }

        public static readonly string UserStorageFileName = "userStorage.sqlite";

        public static string UserStoragePath
        {
            get { return SettingFolderPath + UserStorageFileName; }
        }

        /// <summary>
        /// 実行ファイルのフォルダ
        /// </summary>
        public static string InstancePath
        {
            get { return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\"; }
        }

        public static string DefaultPolicyFilePath
        {
            get { return InstancePath + "policy.dat"; }
        }

        public static string AdminPasswordSettingsFilePath
        {
            get { return InstancePath + "adminPasswordSettings.dat"; }
        }

        public static string AdminUserSettingsFilePath
        {
            get { return InstancePath + "adminUserSettings.dat"; }
        }
        #endregion

        #region プロセスとメールスロット
        public static readonly string PASOLOG_PROCESS_NAME = "CALVETO.MainApp";
        public static readonly string DLL_HOST_PROCESS_NAME = "CALVETO.DllHost";
        public static readonly string PASOLOG_EXIT_MAILSLOT_NAME = @"\\.\mailslot\CALVETO.MainApp\AppExit";
        public static readonly string NOTIFY_USB_WPD_CHANGE_MAILSLOT_NAME = @"\\.\mailslot\CALVETO.DevCtl\NotifyUsbWpdChange";
        #endregion

        #region デバイス制御のレジストリ
        public static readonly string RemovableStorageDevices = @"SOFTWARE\Policies\Microsoft\Windows\RemovableStorageDevices";
        public static readonly string USB_SETTINGS_PATH_1 = RemovableStorageDevices + @"\{53f5630d-b6bf-11d0-94f2-00a0c91efb8b}";
        public static readonly string USB_SETTINGS_PATH_2 = @"SYSTEM\CurrentControlSet\Control\StorageDevicePolicies";
        public static readonly string SD_SETTINGS_PATH = @"SYSTEM\CurrentControlSet\Services\sdbus";
        public static readonly string WPD_SETTINGS_PATH_1 = RemovableStorageDevices + @"\{6AC27878-A6FA-4155-BA85-F98F491D4F33}";
        public static readonly string WPD_SETTINGS_PATH_2 = RemovableStorageDevices + @"\{F33FDC04-D1AC-4E8E-9A30-19BBD4B108AE}";
        #endregion

        private static string CreateFolder(string path)
        {
            try
            {
                Directory.CreateDirectory(path);
            }
            catch (Exception ex)
            {
                CommonFunc.Message?.Invoke("Directory.CreateDirectory error: " + ex.ToString());
            }
            return path;
        }
    }
}
