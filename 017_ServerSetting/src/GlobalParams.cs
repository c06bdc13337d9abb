/*
 * Returns the directory of the running assembly with a trailing backslash, so callers can append a
 * file name directly.
 */
using System.IO;
using System.Reflection;

namespace ServerSetting
{
    /// <summary>
    /// グローバルパラメータクラス
    /// </summary>
    public static class GlobalParams
    {
        #region プロパティ
        /// ログファイル出力先パス
        public static string InstancePath
        {
            get
            {
                return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\";
            }
        }
        #endregion
    }
}
