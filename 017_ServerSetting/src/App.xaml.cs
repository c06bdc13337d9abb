/*
 * Sets up the server connection for this client in one of two modes chosen by the command line,
 * with a named mutex allowing only one running instance. In silent mode it reads host, port,
 * account id and SSL flag from cookie files through GetServerAccessInfo. If that gives no usable
 * host or port, it falls back to the newest matching browser local-storage XML file. It then
 * writes those values and the proxy settings under App.RegPath through CommonFunc.WriteToReg and
 * exits without showing a window. In interactive mode it records IgnoreClientKey and runs the WPF
 * application.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using ServerSetting;
using ServerAccessInfo;
using NorlaDor;

namespace ServerSetting
{
    public partial class App : Application
    {
        /// <summary>
        /// One candidate read from a local-storage file; DateTime is filled with the file's last
        /// write time so the newest candidate can be chosen.
        /// </summary>
        internal class ServerInfo : IServerInfo
        {
            public string Host { get; set; }
            public int Port { get; set; }
            public string AccountId { get; set; }
            public Boolean Ssl { get; set; }
            public DateTime DateTime { get; set; }
        }
        /// <summary>
        /// Read-only view of a candidate, handed back to Main by GetLocalStorageInfo.
        /// </summary>
        internal interface IServerInfo
        {
            string Host { get; }
            int Port { get; }
            string AccountId { get; }
            Boolean Ssl { get; }
        }
        /// <summary>
        /// Registry key path under HKEY_LOCAL_MACHINE, taken from the first user argument and read
        /// by CommonFunc.WriteToReg.
        /// </summary>
        public static string RegPath { get; set; }
        /// <summary>
        /// Set only on the interactive path, from an optional fourth command-line argument.
        /// </summary>
        public static bool IgnoreClientKey { get; set; }

        [STAThread]
        public static void Main(string[] args)
        {
            // ログ処理
            ServerSettingLogger.Log.Info("CALVETO.ServerSetting起動");

            // 多重起動防止
            System.Threading.Mutex mutex = null;
            try
            {
                // 多重起動防止用のミューテックス名
                string mutexName = "{73CB9908-F92E-4722-ACC8-271AFCF0385B}";

                // The mutex is created or opened without taking ownership; ownership is tested
                // separately below.
                mutex = new System.Threading.Mutex(false, mutexName);
            }
            catch (ApplicationException ex)
            {
                // ログ処理
                ServerSettingLogger.Log.Error("Mutex error", ex);
                // エラー時は終了
                Environment.Exit(0);
            }

            // A zero timeout makes the check immediate: false means another process already owns
            // the mutex, so this instance exits at once.
            if (!mutex.WaitOne(TimeSpan.Zero, false))
            {
                mutex.Close();
                // ログ処理
                ServerSettingLogger.Log.Info("CALVETO.ServerSetting終了: 2重起動");
                Environment.Exit(0);
            }
            Environment.ExitCode = 0;
            // GetCommandLineArgs includes the executable path at index 0, so at least three
            // entries are needed for the registry path and the mode flag; "ServerSetting.exe
            // KeyPath" alone gives 2 and ends here.
            if (Environment.GetCommandLineArgs().Length < 3)
            {
                // ログ処理
                ServerSettingLogger.Log.Info("CALVETO.ServerSetting終了: 引数不足");
                return;
            }
            RegPath = Environment.GetCommandLineArgs()[1];
            // The comparison ignores case, so "TRUE" or "True" also selects silent mode; any other
            // value falls through to the UI.
            if (string.Compare(Environment.GetCommandLineArgs()[2], "true", true) == 0)
            {
                // Cookieからサーバアドレスを抽出
                GetServerAccessInfo serverAccessInfo = new GetServerAccessInfo();
                serverAccessInfo.SetAccessInfo();

                string host = serverAccessInfo.getIpAddress();
                int port = serverAccessInfo.getPortNumber();
                string accountId = serverAccessInfo.getAccountId();
                string appName = "akad";
                bool connectBySsl = serverAccessInfo.getSslFlg();
                HttpUtility.ProxySettings httpSettings;
                // Cookie情報が取得できなければ、ローカルストレージ情報取得
                if (string.IsNullOrEmpty(host) || (port <= 0 || 65535 < port))
                {
                    App.IServerInfo serverInfo;
                    // If no local-storage candidate exists, the cookie values are kept as they are
                    // and WriteToReg's own validation decides whether anything is written.
                    if (GetLocalStorageInfo(out serverInfo))
                    {
                        host = serverInfo.Host;
                        port = serverInfo.Port;
                        accountId = serverInfo.AccountId;
                        connectBySsl = serverInfo.Ssl;
                    }
                }
                httpSettings = new HttpUtility.ProxySettings(false, "", 80, false, "", "");
                // The proxy values written to the registry are those returned by ProxyCheck.
                httpSettings = AutoDailyDevKit.CommonFunc.ProxyCheck();
                // レジストリに取得した値を設定
                CommonFunc.WriteToReg(host, port.ToString(), accountId, appName, connectBySsl , httpSettings);
                // Silent mode ends here without creating the App instance; the result of
                // WriteToReg is not checked.
                return;
            }

            if (Environment.GetCommandLineArgs().Length >= 4)
            {
                // Only "true", ignoring case, sets the flag; any other fourth argument leaves it
                // false.
                IgnoreClientKey = (string.Compare(Environment.GetCommandLineArgs()[3], "true", true) == 0);
            }

            App app = new App();
            app.InitializeComponent();
            // Run blocks until the application shuts down, so the code below runs only after the
            // window closes.
            app.Run();

            if (null != mutex)
            {
                // The mutex is released only after the UI session ends, so a second launch stays
                // blocked for the whole session.
                mutex.ReleaseMutex();
                mutex.Close();
            }
            // ログ処理
            ServerSettingLogger.Log.Info("CALVETO.ServerSetting終了");
        }

        /// <summary>
        /// Builds a list of candidate directories: IE's DOMStore, its LocalLow counterpart
        /// (LocalAppData plus "Low" names the sibling folder), and Edge package folders whose names
        /// contain either prefix. It then gathers every file below them and keeps the .xml files
        /// that ExtractLocalStorageInfo accepts. Returns true with the most recently written
        /// candidate, or false with null when none qualifies.
        /// </summary>
        private static bool GetLocalStorageInfo(out IServerInfo serverInfo)
        {
            string localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            // IE
            IEnumerable<string> dirPaths = Enumerable.Empty<string>();
            // Union drops duplicates, so a directory reached twice is searched only once.
            dirPaths = dirPaths.Union(new List<string>()
			{
				Path.Combine(localAppData, "Microsoft\\Internet Explorer\\DOMStore")
			});
            // IE Low
            dirPaths = dirPaths.Union(new List<string>()
			{
				localAppData + "Low\\Microsoft\\Internet Explorer\\DOMStore"
			});
            // Edge
            try
            {
                // A missing or unreadable Packages folder is logged in the catch blocks below, and
                // the IE directories are still searched.
                var packageDirEnum = from dirPath in Directory.GetDirectories(Path.Combine(localAppData, "Packages"), "*", SearchOption.TopDirectoryOnly)
                                     where (dirPath.IndexOf("Microsoft.Windows.Spartan_", StringComparison.CurrentCulture) >= 0 || dirPath.IndexOf("Microsoft.MicrosoftEdge_",  StringComparison.CurrentCulture) >= 0)
                                     select dirPath;
                foreach (var dirPath in packageDirEnum)
                {
                    dirPaths = dirPaths.Union(new List<string>
                    {
                        dirPath
                    });
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                // ログ処理
                ServerSettingLogger.Log.Error("GetLocalStorageInfo error", ex);
            }
            catch (Exception ex)
            {
                // ログ処理
                ServerSettingLogger.Log.Error("GetLocalStorageInfo error", ex);
            }

            IEnumerable<string> xmlFilePaths = Enumerable.Empty<string>();
            foreach (var dirPath in dirPaths)
            {
                // Union also removes file paths that appear under more than one candidate
                // directory.
                xmlFilePaths = xmlFilePaths.Union(Utility.EnumerateFiles(dirPath, "*", SearchOption.AllDirectories));
            }
            // ExtractLocalStorageInfo
            var serverInfoList = new List<ServerInfo>();
            foreach (var xmlFilePath in xmlFilePaths)
            {
                ServerInfo extractedServerInfo;
                if (string.Compare(Path.GetExtension(xmlFilePath), ".xml", true) == 0 &&
                    ExtractLocalStorageInfo(xmlFilePath, out extractedServerInfo))
                {
                    try
                    {
                        // If the timestamp cannot be read, DateTime stays at its default
                        // (DateTime.MinValue), so that entry sorts first and wins only when it is
                        // the sole candidate.
                        extractedServerInfo.DateTime = File.GetLastWriteTime(xmlFilePath);
                    }
                    catch (Exception ex)
                    {
                        // ログ処理
                        ServerSettingLogger.Log.Error("File.GetLastWriteTime error", ex);
                    }
                    serverInfoList.Add(extractedServerInfo);
                }
            }

            // Ascending order followed by LastOrDefault yields the newest entry; OrderBy is
            // stable, so among equal timestamps the later-enumerated file wins, and an empty list
            // yields null.
            serverInfo = serverInfoList.OrderBy(si => si.DateTime).LastOrDefault();
            return serverInfo != null;
        }

        /// <summary>
        /// Expects an XML document whose root element holds an item element with name and value
        /// attributes; only the first item is read. Any parse failure or missing element is logged
        /// and leaves name empty, so the method returns false.
        /// </summary>
        private static bool ExtractLocalStorageInfo(string filePath, out ServerInfo serverInfo)
        {
            // Assigned up front so the out parameter is set even when extraction fails.
            serverInfo = new ServerInfo();
            var extracted = false;

            string name = "",value = "";

            try
            {
                // DTDs are skipped and no external resources are resolved while reading the file.
                var readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
                XElement itemElement;
                using (var reader = XmlReader.Create(filePath, readerSettings))
                {
                    itemElement = XDocument.Load(reader).Element("root").Element("item");
                }
                var nameAttr = itemElement.Attribute("name");
                var valueAttr = itemElement.Attribute("value");
                name = nameAttr.Value;
                value = valueAttr.Value;
            }
            catch (Exception ex)
            {
                // ログ処理
                ServerSettingLogger.Log.Error("ExtractLocalStorageInfo error", ex);
            }

            // Only an item named "ahkunpasolog", compared ignoring case, is treated as server
            // information.
            if (!string.IsNullOrEmpty(name) &&
                !string.IsNullOrEmpty(value) &&
                string.Compare(name, "ahkunpasolog", true) == 0)
            {
                // The value needs at least six comma-separated non-empty fields: host, port, SSL
                // flag and account id, then two fields that are required but not used. For
                // example, "h1,8443,on,a1,x,y" gives Host h1, Port 8443, Ssl true, AccountId a1.
                Match match = Regex.Match(value, @"([^,]+),([^,]+),([^,]+),([^,]+),[^,]+,[^,]+", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                if (match.Success)
                {
                    int port;
                    // A port that does not parse leaves 0, and the entry is still accepted.
                    int.TryParse(match.Groups[2].Value, out port);
                    serverInfo = new ServerInfo
                    {
                        Host = match.Groups[1].Value,
                        Port = port,
                        Ssl = string.Compare(match.Groups[3].Value, "on", true) == 0,
                        AccountId = match.Groups[4].Value,
                    };
                    extracted = true;
                }
            }

            return extracted;
        }

        /// <summary>
        /// アプリケーション開始イベントハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Livetの初期化処理
            Livet.DispatcherHelper.UIDispatcher = this.Dispatcher;
        }
    }
}
