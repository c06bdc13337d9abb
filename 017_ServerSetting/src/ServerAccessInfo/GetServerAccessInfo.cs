/*
 * Finds the most recently written file under the Windows Cookies folder that contains "ahk-auth".
 * It reads that file as marker lines, each followed by its value line, and keeps server name,
 * port, account id, application name and SSL flag in private properties. The get methods return
 * those properties, so SetAccessInfo must run first; otherwise they return null, 0 or false.
 */
using Microsoft.VisualBasic.FileIO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.IO;
using ServerSetting;
namespace ServerAccessInfo
{
    /// <summary>
    /// サーバアクセス情報抽出用クラス
    /// </summary>
    public class GetServerAccessInfo
    {
        #region プロパティ
        /// <summary>
        /// Chromeのキー名
        /// </summary>
        private const string keyNameOfChrome = "Google Chrome";
        /// <summary>
        /// Firefoxのキー名
        /// </summary>
        private const string keyNameOfFirefox = "Mozilla Firefox";
        /// <summary>
        /// cookieファイル検索文字列
        /// </summary>
        private const string FileSearchStr = "ahk-auth";

        private const string SqlSearchStr = "ahk-auth";
        #endregion

        #region メンバ
        /// IPアドレス
        private string ServerIpAddress { get; set; }
        /// サーバポート番号
        private int ServerPortNumber { get; set; }
        /// アカウントID
        private string AccountId { get; set; }
        /// ApplicationName
        private string ApplicationName { get; set; }
        /// SSLフラグ
        private bool SslFlg { get; set; }
        #endregion

        #region IPアドレス取得
        /// <summary>
        /// IPアドレスの取得
        /// </summary>
        /// <returns></returns>
        public string getIpAddress()
        {
            return ServerIpAddress;
        }
        #endregion

        #region ポート番号取得
        /// <summary>
        /// ポート番号を取得
        /// </summary>
        /// <returns></returns>
        public int getPortNumber()
        {
            // 0 means no port was read.
            return ServerPortNumber;
        }
        #endregion

        #region アカウントID取得
        /// <summary>
        /// アカウントIDの取得
        /// </summary>
        /// <returns></returns>
        public string getAccountId()
        {
            return AccountId;
        }
        #endregion

        #region アプリケーション名取得
        /// <summary>
        /// アプリケーション名取得
        /// </summary>
        /// <returns></returns>
        public string  getApplicationName()
        {
            return ApplicationName;
        }
        #endregion

        #region SSLフラグ取得
        /// <summary>
        /// SSLフラグの取得
        /// </summary>
        /// <returns></returns>
        public bool getSslFlg()
        {
            return SslFlg;
        }
        #endregion

        #region ファイル情報から設定取得
        /// <summary>
        /// ファイル情報から設定取得
        /// </summary>
        public void SetAccessInfo()
        {
            ReadOnlyCollection<string> results = null;
            string path = "";

            try
            {
                // When the Cookies folder does not exist, SetAccessInfo returns with every
                // property left unset.
                string searchRoot = Environment.GetFolderPath(Environment.SpecialFolder.Cookies);
                // cookieが取れなかった場合は、取りに行かない
                if (!Directory.Exists(searchRoot)) return;

                // The content search is case-sensitive and covers all subdirectories of the
                // Cookies folder.
                results = FileSystem.FindInFiles(searchRoot, FileSearchStr, false, Microsoft.VisualBasic.FileIO.SearchOption.SearchAllSubDirectories);

                // cookieが見つからなかったら終了、2件以上見つかったら最新の1件のみ取ってくる。
                if (results != null && results.Count > 0)
                {
                    path = GetNewestCookie(results);
                }

                if (!string.IsNullOrWhiteSpace(path))
                {
                    bool isServerName = false;
                    bool isPort = false; 
                    bool isAccountId = false;
                    bool isApplicationName = false;
                    bool isSsl = false;
                    bool isSslKeep = false;
                    // Value checks come before marker checks in the else-if chain. After a marker
                    // line sets its flag, the next line that no earlier branch consumes becomes
                    // that field's value, and each field is taken only while it is still empty or
                    // 0, so the first occurrence wins. For example, the lines "servername", "h1",
                    // "port", "443" give ServerIpAddress h1 and ServerPortNumber 443.
                    foreach (string lin in File.ReadLines(path))
                    {
                        if (isServerName && string.IsNullOrWhiteSpace(ServerIpAddress))
                        {
                            ServerIpAddress = lin;
                        }
                        else if (isPort && ServerPortNumber == 0)
                        {
                            // A non-numeric port line throws, and the outer catch ends the scan
                            // with whatever values were read before it.
                            ServerPortNumber = Convert.ToInt32(lin);
                        }
                        else if (isAccountId && string.IsNullOrWhiteSpace(AccountId))
                        {
                            AccountId = lin;
                        }
                        else if (isApplicationName && string.IsNullOrWhiteSpace(ApplicationName))
                        {
                            ApplicationName = lin;
                        }
                        else if (isSsl && !isSslKeep)
                        {
                            // The SSL value is consumed once: "on", ignoring case, sets the flag,
                            // and any other text leaves it false but still counts as read.
                            if (lin.ToLower().Equals("on")) SslFlg = true;
                            isSslKeep = true;
                        }
                        else if (lin.ToLower().Contains("servername"))
                        {
                            isServerName = true;
                        }
                        else if (lin.ToLower().Contains("port"))
                        {
                            isPort = true;
                        }
                        else if (lin.ToLower().Contains("accountid"))
                        {
                            isAccountId = true;
                        }
                        else if (lin.ToLower().Contains("appname"))
                        {
                            isApplicationName = true;
                        }
                        else if (lin.ToLower().Equals("ssl"))
                        {
                            isSsl = true;
                        }
                        // The scan stops early once all five values are present; otherwise it
                        // reads to the end of the file.
                        if (!string.IsNullOrWhiteSpace(ServerIpAddress) && ServerPortNumber != 0 && !string.IsNullOrWhiteSpace(AccountId) && !string.IsNullOrWhiteSpace(ApplicationName) && isSslKeep) 
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // ログ処理
                ServerSettingLogger.Log.Error("SetAccessInfo error", ex);
            }
        }
        #endregion

        #region 最終アクセスのcookieファイル特定
        /// <summary>
        /// 最終アクセスのcookieファイル特定
        /// </summary>
        /// <param name="paths"></param>
        /// <returns></returns>
        private string GetNewestCookie(ReadOnlyCollection<string> paths)
        {
            // Returns the path of the file with the latest last-write time, or an empty string
            // when the list is null, empty or an error occurs.
            string pickPath = "";

            List<FileInfo> fileInfos = null;

            try
            {
                if (paths != null && paths.Count > 0)
                {
                    fileInfos = new List<FileInfo>();

                    foreach (string path in paths)
                    {
                        fileInfos.Add(new FileInfo(path));
                    }

                    // Comparing y to x sorts in descending order, so index 0 holds the newest
                    // file.
                    fileInfos.Sort((x, y) => y.LastWriteTime.CompareTo(x.LastWriteTime)); //newest file first

                    pickPath = fileInfos[0].ToString();
                }
            }
            catch (Exception ex)
            {
                // ログ処理
                ServerSettingLogger.Log.Error("GetNewestCookie error", ex);
            }            

            return pickPath;
        }
        #endregion

    }
}
