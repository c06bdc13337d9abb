using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using adjson;
using AutoDaily.StorageManager;
using AutoDailyDevKit;
using ManagementServer;
using Microsoft.Win32;
using NorlaDor;
using Xunit;

// The registry, the per-user folder and the files beside the assemblies are process-wide state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PseudoInstaller.Tests
{
    /// <summary>
    /// The server settings in Mono's registry, the stand-in on 127.0.0.1, a fresh per-user folder
    /// (XDG_DATA_HOME) holding the user store, and the device-filter file in it.
    /// </summary>
    [Collection("registry")]
    public class InstallerTests : IDisposable
    {
        private const string Policy = "{\"c0140\":[{\"name\":\"DeviceAccessFilter\",\"load\":\"on\",\"priority\":3}],"
            + "\"u0100\":2,\"u0101\":1,\"u0102\":1,\"u0103\":0,\"u0104\":[{\"s1701\":\"Acme-Stick-0042\",\"s1702\":\"総務\"}],\"t0133\":0}";
        private readonly string root = Path.Combine(Path.GetTempPath(), "pseudoinstaller-" + Guid.NewGuid().ToString("N"));
        private readonly string previous = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        private Server server;

        public InstallerTests()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateDirectory(Path.Combine(root, "me", "AppData", "Local")).FullName);
            typeof(FltSettingFileIO).GetField(nameof(FltSettingFileIO.PATH_NAME)).SetValue(null, Path.Combine(root, "deviceconf.dat"));
            UserStorageManager.Instance.Initialize(m => { }, GlobalParams.SettingFolderPath);
        }

        public void Dispose()
        {
            server?.Dispose();
            Registry.LocalMachine.DeleteSubKeyTree(GlobalParams.REG_PATH, false);
            File.Delete(GlobalParams.DefaultPolicyFilePath);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", previous);
            try { Directory.Delete(root, true); } catch (IOException) { }
        }

        /// <summary>
        /// Starts the stand-in (policy null: it answers {"t0133":0}) and stores its address as 017 does.
        /// </summary>
        private void Serve(string accountId, string policy)
        {
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            int port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            string policyFile = null;
            if (policy != null)
            {
                policyFile = Path.Combine(root, "policy.json");
                File.WriteAllText(policyFile, policy);
            }
            server = new Server(port, new[] { "acc1" }, new string[0], policyFile);
            server.Start();
            using (var reg = Registry.LocalMachine.CreateSubKey(GlobalParams.REG_PATH))
            {
                reg.SetValue("host", "127.0.0.1");
                reg.SetValue("port", port);
                reg.SetValue("accountId", accountId);
                reg.SetValue("appName", "akad");
                reg.SetValue("proxyPort", 80);
            }
        }

        private static int Run(string command)
        {
            return new Installer(log4net.LogManager.GetLogger("test")).Run(new[] { "CALVETO.PseudoInstaller.exe", command });
        }

        [Fact]
        public void InstallingStoresTheKeyThePolicyAndTheFilterSettings()
        {
            Serve("acc1", Policy);

            // The service restarts that follow are Windows-only; here they fail and are only logged.
            Assert.Equal(0, Run("/Installing"));

            lock (server.Clients) Assert.Equal("acc1", server.Clients[CommonFunc.GetClientKey()].AccountId);
            PolicyInfo policy;
            Assert.True(TalviRia.CommonFunc.ReadPolicy(out policy));
            Assert.Equal(2, policy.u0100);
            var filter = FltSettingFileIO.Load(FltSettingFileIO.PATH_NAME);
            Assert.True(filter.Uses);
            Assert.Equal(new[] { UsbMode.ReadOnly, UsbMode.Disable, UsbMode.Accessable }, new[] { filter.UsbMode, filter.CDvdMode, filter.WpdMode });
            Assert.Equal(EncryptionMode.ZipCrypto, filter.EncMode);
            Assert.Equal(3, filter.ThreadPriority);
            Assert.Equal("Acme-Stick-0042", filter.WhiteList.Single().Serial);
        }

        [Fact]
        public void ASimplifiedReplyStoresTheDefaultPolicyFile()
        {
            Serve("acc1", null);
            Assert.True(Utility.WriteToFile("{\"flag\":0,\"policy\":{\"c0140\":[],\"u0100\":1,\"t0133\":1}}",
                GlobalParams.DefaultPolicyFilePath, GlobalParams.FILE_PASSWORD));

            // t0133 of the default file, not the reply's 0, gives 100 (no device-admin authority).
            int code = Run("/Installing");
            Assert.Equal(100, code);

            ReceivedInfo received;
            Assert.True(TalviRia.CommonFunc.ReadReceivedInfo(out received));
            Assert.Equal("registered", received.message);
            Assert.Equal(CommonFunc.GetClientKey(), received.clientKey);
            Assert.Equal(1, received.policy.u0100);
            // 017 turns 100 into its own exit code 100.
            Assert.Equal(new[] { 100, 0 }, Launch(code));
        }

        [Fact]
        public void AnUnknownAccountGivesThePackedCodeThatServerSettingShows()
        {
            Serve("nobody", null);

            // Low half -5 (FAILED_TO_INSTALL), high half the server's 3 (invalid account), which 017
            // shows as UiMsgInvalidAccountId. A Unix exit status keeps only the low byte (0xFB), so
            // 011's decoding of this code through a process can run on Windows only.
            Assert.Equal(0x3FFFB, Run("/Installing"));
            Assert.Null(CommonFunc.GetClientKey());
        }

        [Fact]
        public void UninstallingUnregistersAndRemovesTheKey()
        {
            Serve("acc1", Policy);
            Assert.Equal(0, Run("/Installing"));
            string key = CommonFunc.GetClientKey();

            Assert.Equal(0, Run("/Uninstalling"));
            Assert.Null(CommonFunc.GetClientKey());
            lock (server.Clients) Assert.False(server.Clients.ContainsKey(key));
        }

        [Fact]
        public void ResettingClearsTheLastUpdateTimeInEachUsersStore()
        {
            // XDG_DATA_HOME stands for C:\Users\me\AppData\Local; the other users sit three levels up.
            var store = new UserStorageManager();
            store.Initialize(m => { }, Directory.CreateDirectory(Path.Combine(root, "alice", "AppData", "Local", "Gardalix", "PasoLog")).FullName + "/");
            Assert.True(store.WriteUserSetting(new UserSettings { LastUpdateProcDateTime = new DateTime(2026, 12, 1) }));

            // bob has never used the program: skipped.
            var installer = new Installer(log4net.LogManager.GetLogger("test")) { LocalAccounts = () => new[] { "alice", "bob" } };
            Assert.Equal(0, installer.Run(new[] { "CALVETO.PseudoInstaller.exe", "/Resetting" }));

            UserSettings settings;
            Assert.True(store.ReadUserSetting(out settings));
            Assert.Equal(new DateTime(0), settings.LastUpdateProcDateTime);
        }

        /// <summary>
        /// What 011's LaunchPseudoInstaller makes of a child ending with this code. The program itself
        /// is WPF and cannot start here, so a script stands beside AutoDailyDevKit.dll for the call
        /// (the program is there only when the runner does not shadow-copy).
        /// </summary>
        private static int[] Launch(int code)
        {
            string installer = Path.Combine(Path.GetDirectoryName(typeof(CommonFunc).Assembly.Location), "CALVETO.PseudoInstaller.exe");
            bool aside = File.Exists(installer);
            if (aside) File.Move(installer, installer + ".wpf");
            try
            {
                File.WriteAllText(installer, "#!/bin/sh\nexit " + code + "\n");
                Process.Start("chmod", "+x \"" + installer + "\"").WaitForExit();
                int exitCode, detailError;
                Assert.True(CommonFunc.LaunchPseudoInstaller("/Installing", out exitCode, out detailError));
                return new[] { exitCode, detailError };
            }
            finally
            {
                File.Delete(installer);
                if (aside) File.Move(installer + ".wpf", installer);
            }
        }
    }
}
