using System;
using System.IO;
using Microsoft.Win32;
using ServerSetting.ViewModels;
using Xunit;

// The registry and the per-user folder are process-wide state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ServerSetting.Tests
{
    /// <summary>
    /// The browser's DOM storage lies under the per-user folder (Mono: XDG_DATA_HOME), here a fresh
    /// temp folder; the registry path is the one 014 passes, REG_PATH.
    /// </summary>
    [Collection("registry")]
    public class SilentInstallTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "serversetting-" + Guid.NewGuid().ToString("N"));
        private readonly string previous = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        private static readonly string RegPath = AutoDailyDevKit.GlobalParams.REG_PATH;

        public SilentInstallTests()
        {
            Directory.CreateDirectory(root);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", root);
            CommonFunc.RegPath = RegPath;
        }

        public void Dispose()
        {
            Registry.LocalMachine.DeleteSubKeyTree(RegPath, false);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", previous);
            try { Directory.Delete(root, true); } catch (IOException) { }
        }

        private void DomStore(string name, string value, DateTime written)
        {
            string dir = Directory.CreateDirectory(Path.Combine(root, "Microsoft", "Internet Explorer", "DOMStore", "X1Y2Z3")).FullName;
            File.WriteAllText(Path.Combine(dir, name), "<root><item name=\"ahkunpasolog\" value=\"" + value + "\"/></root>");
            File.SetLastWriteTime(Path.Combine(dir, name), written);
        }

        [Fact]
        public void InstallModeStoresTheServerOfTheNewestDomStorageFile()
        {
            // Mono has no cookie folder (SpecialFolder.Cookies is ""), so the search goes on to DOM storage.
            SilentInstall.Run();
            Assert.Null(Registry.LocalMachine.OpenSubKey(RegPath));

            DomStore("a.xml", "old.example,8080,off,acc0,x,y", DateTime.Now.AddDays(-1));
            DomStore("b.xml", "srv.example,443,on,acc1,x,y", DateTime.Now);
            SilentInstall.Run();

            // Read back as 015 and the window's view model read it.
            Assert.Equal("https://srv.example:443/akad/ClientConnection/", AutoDailyDevKit.CommonFunc.GetClientConnectionUrl());
            var vm = new MainWindowVM();
            Assert.Equal(new object[] { "srv.example", "443", "acc1", false }, new object[] { vm.HostAddress, vm.Port, vm.AccountId, vm.ProxyManual });
        }
    }
}
