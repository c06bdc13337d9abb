using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using AutoDailyDevKit;
using ManagementServer;
using Microsoft.Win32;
using Newtonsoft.Json;
using WifiInfo = TalviRia.WifiInfo;
using Xunit;

namespace CommandsToAutoDailyServer.Tests
{
    [Collection("registry")]
    public class CommandsTests : IDisposable
    {
        private readonly int port;
        private readonly Server server;
        private string Url => $"http://127.0.0.1:{port}/akad/ClientConnection/";

        public CommandsTests()
        {
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            server = new Server(port, new[] { "acc1" }, new[] { "demo1" }, null);
            server.Start();
        }

        public void Dispose()
        {
            server.Dispose();
            Registry.LocalMachine.DeleteSubKeyTree(GlobalParams.REG_PATH, false);
        }

        private string Install(string accountId)
        {
            string key, response, error;
            Assert.Equal(0, Commands.Installing(Url, accountId, false, null, out key, out response, out error));
            return key;
        }

        [Fact]
        public void RegisteringReturnsANewKeyAndThePolicy()
        {
            string key, response, error;
            var log = new List<string>();
            Assert.Equal(0, Commands.Installing(Url, "acc1", false, log.Add, out key, out response, out error));

            var received = JsonConvert.DeserializeObject<adjson.ReceivedInfo>(response);
            Assert.Equal(0, received.flag);
            Assert.Equal(key, received.clientKey);
            Assert.Equal(0, received.policy.t0133);
            // 015 recognises this short answer by its regex.
            Assert.Matches(new Regex(@"""message"":""([^""]+)"".*?""policy"":\{""t0133"":([0-1]{1})\}"), response);
            lock (server.Clients) Assert.Equal("acc1", server.Clients[key].AccountId);
            Assert.NotEmpty(log);

            Assert.Equal(3, Commands.Installing(Url, "unknown", false, null, out key, out response, out error));
            Assert.Equal("", key);
            Assert.NotEmpty(error);
        }

        [Fact]
        public void UnregisteringNeedsTheIssuedKey()
        {
            string key = Install("acc1"), error;
            Assert.Equal(4, Commands.Uninstalling(Url, "acc1", "not-" + key, false, null, out error));
            Assert.Equal(0, Commands.Uninstalling(Url, "acc1", key, false, null, out error));
            lock (server.Clients) Assert.False(server.Clients.ContainsKey(key));
        }

        [Fact]
        public void WifiReportsAndReadFlagsReachTheServerAtTheRegistryAddress()
        {
            using (var reg = Registry.LocalMachine.CreateSubKey(GlobalParams.REG_PATH))
            {
                reg.SetValue("host", "127.0.0.1");
                reg.SetValue("port", port);
                reg.SetValue("accountId", "acc1");
                reg.SetValue("appName", "akad");
                reg.SetValue("connectBySsl", 0);
                reg.SetValue("proxyPort", 8080);
                reg.SetValue(GlobalParams.CLIENT_KEY, Install("acc1"));
            }
            var wifi = new WifiInfo { OperationDateTime = DateTime.Now, Ssid = "office", Bssid = "00:11:22:33:44:55", Authentication = 7, Channel = "36", AuthString = "" };

            // As 014 calls them.
            Assert.Equal(0, Commands.SendWifiInfo(CommonFunc.GetClientConnectionUrl(), CommonFunc.AccountId, CommonFunc.GetClientKey(), CommonFunc.IsCloud, new List<WifiInfo> { wifi }));
            Assert.Equal(0, Commands.UpdateMsgFlag(CommonFunc.GetClientConnectionUrl(), CommonFunc.AccountId, CommonFunc.GetClientKey(), 42L));

            lock (server.Clients)
            {
                var client = server.Clients[CommonFunc.GetClientKey()];
                Assert.Equal("office", (string)Assert.Single(client.WifiReports)["Ssid"]);
                Assert.Contains(42L, client.ReadMessages);
            }
        }

        [Fact]
        public void ExpiryReCheckIsAlwaysRefused()
        {
            string outstr;
            Assert.Equal(8, Commands.UpdatingPort(Url, "acc1", Install("acc1"), false, DateTime.Now, () => false, out outstr));
            Assert.Equal(7, Commands.UpdatingPort(Url, "demo1", Install("demo1"), false, DateTime.Now, () => false, out outstr));
        }

        [Fact]
        public void WithoutAServerEachCommandGivesNoAnswerQuickly()
        {
            server.Dispose();
            string key, response, error;
            var watch = Stopwatch.StartNew();
            // 017 shows -5 as "no response".
            Assert.Equal(-5, Commands.Installing(Url, "acc1", false, null, out key, out response, out error));
            Assert.NotEmpty(error);
            Assert.Equal(Commands.NO_ANSWER, Commands.Uninstalling(Url, "acc1", "k", false, null, out error));
            Assert.Equal(Commands.NO_ANSWER, Commands.UpdatingPort(Url, "acc1", "k", false, DateTime.Now, () => false, out error));
            Assert.Equal(Commands.NO_ANSWER, Commands.UpdateMsgFlag(Url, "acc1", "k", 1));
            Assert.Equal(Commands.NO_ANSWER, Commands.SendWifiInfo(Url, "acc1", "k", false, new List<WifiInfo>()));
            Assert.True(watch.Elapsed < TimeSpan.FromSeconds(5), watch.Elapsed.ToString());
        }

        [Fact]
        public void AnAnswerThatIsNotJsonCannotBeRead()
        {
            server.Dispose();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add($"http://127.0.0.1:{port}/");
                listener.Start();
                listener.BeginGetContext(result =>
                {
                    var response = listener.EndGetContext(result).Response;
                    var body = Encoding.UTF8.GetBytes("<html>Service Unavailable</html>");
                    response.OutputStream.Write(body, 0, body.Length);
                    response.Close();
                }, null);
                string error;
                // 017 shows -6 as "answer could not be read".
                Assert.Equal(-6, Commands.Uninstalling(Url, "acc1", "k", false, null, out error));
            }
        }
    }

    public class GetInfoApiTests
    {
        [Fact]
        public void FirstIPAddressAndOSCaptionOfThisMachine()
        {
            IPAddress address;
            Assert.True(IPAddress.TryParse(TalviRia.GetInfoApi.GetFirstIPAddress(), out address));
            Assert.Equal(AddressFamily.InterNetwork, address.AddressFamily);
            Assert.Equal(Environment.OSVersion.ToString(), TalviRia.GetInfoApi.GetOSCaption());
        }
    }
}
