using System;
using System.IO;
using System.Threading;
using AutoDailyDevKit;
using NorlaDor;
using AutoDaily.StorageManager;
using Xunit;

// The stores and GlobalSettings are process-wide state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AutoDaily.Tests
{
    /// <summary>
    /// An empty per-user settings folder (Mono reads XDG_DATA_HOME) with the user store in it, and the
    /// default user settings in GlobalSettings, for each test. The folder keeps its path for the whole run,
    /// as the stores that are singletons keep theirs.
    /// </summary>
    public abstract class SettingFolder : IDisposable
    {
        private static readonly string root = Path.Combine(Path.GetTempPath(), "autodaily-" + Guid.NewGuid().ToString("N"));
        private readonly string previous = Environment.GetEnvironmentVariable("XDG_DATA_HOME");

        protected SettingFolder()
        {
            Directory.CreateDirectory(root);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", root);
            Singleton<UserStorageManager>.Instance.Initialize(m => { }, GlobalParams.SettingFolderPath);
            GlobalSettings.PolicyInfo = new adjson.PolicyInfo();
            GlobalSettings.User = UserSettings.GetDefault(GlobalSettings.PolicyInfo);
        }

        /// <summary>Sends with the first SMTP entry (YAHOO) to an SMTP server on 127.0.0.1.</summary>
        protected static void UseSmtp(int port)
        {
            var user = GlobalSettings.User;
            user.CheckedType = EnumSettingType.YAHOO;
            var smtp = user.SmtpInfoList[0];
            smtp.SmtpServerAddress = "127.0.0.1";
            smtp.SmtpPortAddress = port.ToString();
            smtp.MailAddress = "me@example.com";
            smtp.SmtpOverSslSelectedIndex = smtp.StartTlsSelectedIndex = smtp.SmtpAuthenticationSelectedIndex = 0;
        }

        protected static void WaitUntil(Func<bool> done)
        {
            for (var i = 0; i < 300 && !done(); i++) Thread.Sleep(100);
            Assert.True(done());
        }

        public virtual void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", previous);
            try { Directory.Delete(root, true); } catch (IOException) { }
        }
    }
}
