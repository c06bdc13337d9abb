using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using AutoDaily.StorageManager;
using AutoDaily.ViewModels;
using CommandsToAutoDailyServer;
using MailSend.Tests;
using ManagementServer;
using Microsoft.Win32;
using NorlaDor;
using TalviRia;
using Xunit;

namespace AutoDaily.Tests
{
    /// <summary>
    /// This PC is registered (registry under REG_PATH) with the management-server stand-in on 127.0.0.1.
    /// </summary>
    public class ServerTests : SettingFolder
    {
        private readonly Server server;
        private readonly string key;

        public ServerTests()
        {
            var port = SmtpServer.FreePort();
            server = new Server(port, new[] { "acc1" }, new string[0], null);
            server.Start();
            using (var reg = Registry.LocalMachine.CreateSubKey(GlobalParams.REG_PATH))
            {
                reg.SetValue("host", "127.0.0.1");
                reg.SetValue("port", port);
                reg.SetValue("accountId", "acc1");
                reg.SetValue("appName", "akad");
                reg.SetValue("proxyPort", 8080);
                string response, error;
                Assert.Equal(0, Commands.Installing(CommonFunc.GetClientConnectionUrl(), "acc1", false, null, out key, out response, out error));
                reg.SetValue(AutoDailyDevKit.GlobalParams.CLIENT_KEY, key);
            }
        }

        public override void Dispose()
        {
            server.Dispose();
            Registry.LocalMachine.DeleteSubKeyTree(GlobalParams.REG_PATH, false);
            base.Dispose();
        }

        [Fact]
        public void StoredAdminMessagesAreListedAndConfirmingOneTellsTheServer()
        {
            var store = Singleton<AdminMessageStorageManager>.Instance;
            store.Start();
            store.Add(AdminMessage.Create(41, DateTime.Now.AddDays(-1), "お知らせ", "本文", true, DateTime.Now.AddDays(-1), "", "", "admin@example.com"));
            store.Add(AdminMessage.Create(42, DateTime.Now, "点検", "再起動してください", false, new DateTime(0), "", "", "admin@example.com"));

            var message = new TestWindowVM().AdminMessages.Single(m => !m.MessageConfirmed);
            Assert.Equal(42, message.Id);
            message.ConfirmMessage.Execute(message);
            WaitUntil(() => message.MessageConfirmed);
            lock (server.Clients) Assert.Contains(42L, server.Clients[key].ReadMessages);
            Assert.Equal(new[] { true, true }, new TestWindowVM().AdminMessages.Select(m => m.MessageConfirmed));
        }

        /// <summary>
        /// Messages not yet confirmed all carry the same empty confirmation time, and the store keeps each of them.
        /// </summary>
        [Fact]
        public void UnconfirmedAdminMessagesAreAllKept()
        {
            var store = Singleton<AdminMessageStorageManager>.Instance;
            store.Start();
            store.Add(AdminMessage.Create(44, DateTime.Now.AddMinutes(-1), "点検", "再起動してください", false, new DateTime(0), "", "", "admin@example.com"));
            store.Add(AdminMessage.Create(45, DateTime.Now, "お知らせ", "本文", false, new DateTime(0), "", "", "admin@example.com"));

            Assert.Equal(new[] { 44L, 45L }, new TestWindowVM().AdminMessages.Select(m => m.Id));
        }

        /// <summary>
        /// Once the account's licence has ended, a command's answer 8 is kept in the stored settings, where App's
        /// start-up looks for it: the Wi-Fi report's answer at start comes before the settings are read.
        /// </summary>
        [Fact]
        public void ALicenceExpiredAnswerIsKeptInTheStoredSettings()
        {
            lock (server.Clients) server.EndedAccounts.Add("acc1");
            GlobalSettings.User = null;
            var wifi = new WifiInfo { OperationDateTime = DateTime.Now, Ssid = "office", Bssid = "00:11:22:33:44:55", Authentication = 4, Channel = "36", AuthString = "WPA2-Personal" };
            var ret = Commands.SendWifiInfo(CommonFunc.GetClientConnectionUrl(), CommonFunc.AccountId, CommonFunc.GetClientKey(), CommonFunc.IsCloud, new[] { wifi }.ToList());
            Assert.Equal(8, ret);
            CommonFunc.SetPeriodExpired(ret);
            GlobalSettings.User = CommonFunc.ReadUserSettings(GlobalSettings.PolicyInfo);
            string path;
            Assert.True(TalviRia.CommonFunc.ReadUserSettings(out path).LicensePeriodExpired);

            GlobalSettings.User.LicensePeriodExpired = false;
            CommonFunc.WriteUserSettings(GlobalSettings.User);
            var message = AdminMessage.Create(43, DateTime.Now, "点検", "本文", false, new DateTime(0), "", "", "admin@example.com");
            message.ConfirmMessage.Execute(message);
            WaitUntil(() => TalviRia.CommonFunc.ReadUserSettings(out path)?.LicensePeriodExpired == true);
            Assert.False(message.MessageConfirmed);
        }

        /// <summary>
        /// App sends the Wi-Fi it reads with netsh (Windows only) together with the records a failed send left in
        /// the store, and empties the store when the send succeeds.
        /// </summary>
        [Fact]
        public void StoredWifiRecordsAreSentToTheServerAndThenRemoved()
        {
            var store = new WifiInfoStorageManager();
            store.Start();
            foreach (var ssid in new[] { "office", "cafe's" })
                store.Add(new WifiInfo { OperationDateTime = DateTime.Now, Ssid = ssid, Bssid = "00:11:22:33:44:55", Authentication = 4, Channel = "36", AuthString = "WPA2-Personal" });
            var stored = store.GetLogList(-1).ToList();
            Assert.Equal(new[] { "office", "cafe's" }, stored.Select(w => w.Ssid));

            Assert.Equal(0, Commands.SendWifiInfo(CommonFunc.GetClientConnectionUrl(), CommonFunc.AccountId, CommonFunc.GetClientKey(), CommonFunc.IsCloud, stored));
            store.Remove();
            Assert.Empty(store.GetLogList(-1));
            lock (server.Clients) Assert.Equal(2, server.Clients[key].WifiReports.Count);
        }

        [Fact]
        public void UpdateCheckComparesTheDownloadListWithThisVersion()
        {
            var folder = GlobalParams.SettingFolderPath.Replace('\\', '/');
            Directory.CreateDirectory(folder + "upd");
            File.WriteAllText(folder + "upd/downloadList.txt", "setup.zip,ABC,10,2.8.14");
            var port = SmtpServer.FreePort();
            using (var reg = Registry.LocalMachine.CreateSubKey(GlobalParams.REG_PATH))
            {
                reg.SetValue("UpdateTestHostName", "127.0.0.1:" + port);
                reg.SetValue("UpdateTestPath", "upd/");
            }
            // The update address is https: Python's server with a certificate made by openssl, accepted by this test.
            Process.Start(new ProcessStartInfo("openssl", $"req -x509 -newkey rsa:2048 -nodes -keyout {folder}key.pem -out {folder}cert.pem -days 1 -subj /CN=127.0.0.1")
                { UseShellExecute = false, RedirectStandardError = true }).WaitForExit();
            var https = Process.Start(new ProcessStartInfo("/usr/bin/python3", "-c \"import http.server,ssl,sys,os;os.chdir(sys.argv[1]);" +
                "s=http.server.HTTPServer(('127.0.0.1'," + port + "),http.server.SimpleHTTPRequestHandler);c=ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER);" +
                "c.load_cert_chain('cert.pem','key.pem');s.socket=c.wrap_socket(s.socket,server_side=True);print('ready',flush=True);s.serve_forever()\" " + folder)
                { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => true;
            try
            {
                Assert.Equal("ready", https.StandardOutput.ReadLine());
                var vm = new ConfirmWindowVM();
                Assert.Equal("2.8.13.0", vm.CurrentVersion);
                Assert.Equal("2.8.14", vm.NewVersion);
                Assert.True(vm.NewVersionExist);

                File.WriteAllText(folder + "upd/downloadList.txt", "setup.zip,ABC,10,2.8.13");
                Assert.False(new ConfirmWindowVM().NewVersionExist);
            }
            finally
            {
                ServicePointManager.ServerCertificateValidationCallback = null;
                https.Kill();
            }
        }
    }
}
