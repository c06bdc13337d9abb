using log4net;

namespace ServerSetting
{
    /// <summary>
    /// ログ出力クラス
    /// </summary>
    public static class ServerSettingLogger
    {
        #region log4net Log宣言
        /// <summary>
        /// One logger named after this class serves all callers, so entries do not show the calling
        /// class.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(
            System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);
        #endregion

        #region プロパティ
        /// log4net Log
        public static log4net.ILog Log
        {
            get
            {
                return log;
            }
        }
        #endregion
    }
}
