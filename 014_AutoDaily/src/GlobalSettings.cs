using AutoDailyDevKit;

namespace AutoDaily
{
    /// <summary>
    /// 起動時に App が設定するアプリケーション全体の状態
    /// </summary>
    public static class GlobalSettings
    {
        #region レジストリ
        public static bool DebugMode { get; set; }
        /// <summary>
        /// When true, ReadUserSettings skips importing the admin settings file.
        /// </summary>
        public static bool CooperateWithServer { get; set; }
        public static OemType OemType { get; set; }
        public static bool CooperateWithEx { get; set; }
        public static string UserSettingsUrl { get; set; }
        public static bool IsCloud { get; set; }
        #endregion

        public static adjson.PolicyInfo PolicyInfo { get; set; }
        /// <summary>
        /// Null until App loads the settings. SetPeriodExpired checks for null and defers the
        /// write.
        /// </summary>
        public static UserSettings User { get; set; }
        public static GmailOAuthInfo GmailOAuthInfo { get; set; }

        #region 連携するアンチマルウェア
        public static bool EnableExAntimalwareFunctionality { get; set; }
        public static bool ExAntimalwareErrorDetected { get; set; }
        #endregion
    }
}
