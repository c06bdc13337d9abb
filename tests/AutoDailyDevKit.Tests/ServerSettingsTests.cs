using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;
using Xunit;

namespace AutoDailyDevKit.Tests
{
    [Collection("registry")]
    public class ServerSettingsTests : IDisposable
    {
        public void Dispose()
        {
            // false: nothing to delete is not an error.
            Registry.LocalMachine.DeleteSubKeyTree(GlobalParams.REG_PATH, false);
        }

        // The values and types that 017's CommonFunc.WriteToReg writes.
        private static void WriteServerSettings(string host, int port, bool ssl, int proxyMode, int appType)
        {
            using (var key = Registry.LocalMachine.CreateSubKey(GlobalParams.REG_PATH))
            {
                key.SetValue("host", host);
                key.SetValue("port", port);
                key.SetValue("accountId", "acc-01");
                key.SetValue("appName", "eye247");
                key.SetValue("connectBySsl", ssl ? 1 : 0);
                key.SetValue("proxyMode", proxyMode);
                key.SetValue("proxyAddress", "proxy.local");
                key.SetValue("proxyPort", 8080);
                key.SetValue("proxyCretification", 1);
                key.SetValue("proxyUser", "puser");
                key.SetValue("proxyPassword", "ppass");
                key.SetValue("AppType", appType);
            }
        }

        [Fact]
        public void ServerSettingsAreReadFromTheRegistry()
        {
            WriteServerSettings("srv.example.jp", 8443, true, 1, 1);

            ServerInfos infos;
            Assert.True(CommonFunc.GetServerInfosFromReg(out infos));
            // https because connectBySsl is 1. The URL is host, port, appName, then
            // ClientConnection/.
            Assert.Equal("https://srv.example.jp:8443/eye247/ClientConnection/", CommonFunc.GetClientConnectionUrl());
            // proxyMode 1 with AppType 1 gives a manual proxy.
            Assert.True(CommonFunc.ProxyCheck().ProxyManual);
        }

        [Fact]
        public void InvalidOrStandAloneSettingsGiveNoServerAndNoProxy()
        {
            // A host with a space and '!' fails validation, so nothing is read.
            WriteServerSettings("bad host!", 80, false, 1, 0);

            ServerInfos infos;
            Assert.False(CommonFunc.GetServerInfosFromReg(out infos));
            // With no valid server the URL is the empty string, not null.
            Assert.Equal("", CommonFunc.GetClientConnectionUrl());

            // AppType 0 is stand-alone: the registry proxy is not used.
            Assert.False(CommonFunc.ProxyCheck().ProxyManual);
        }

        [Fact]
        public void AuthKeyIsBase64Sha1OfAccountTimeAndSalt()
        {
            var time = new DateTime(2026, 12, 13, 9, 30, 5);
            string expected;
            using (var sha1 = SHA1.Create())
            {
                // The time is written as yyyyMMddHHmmss in 24-hour form, between the account id
                // and the salt.
                expected = Convert.ToBase64String(sha1.ComputeHash(Encoding.UTF8.GetBytes("acc-01" + "20261213093005" + "RANDOM_STRING_PLACEHOLDER")));
            }

            Assert.Equal(expected, CommonFunc.GetAuthKey(time, "acc-01"));
            // SHA-1 gives 20 bytes, and base64 of 20 bytes is 28 characters with one '=' pad.
            Assert.Equal(28, expected.Length);
            // One second changes the key, so the time counts to the second.
            Assert.NotEqual(expected, CommonFunc.GetAuthKey(time.AddSeconds(1), "acc-01"));
        }
    }
}
