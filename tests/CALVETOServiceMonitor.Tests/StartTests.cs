using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using AutoDailyDevKit;
using Microsoft.Win32;
using Xunit;

namespace CALVETO.Service.Monitor.Tests
{
    [Collection("registry")]
    public class StartTests : IDisposable
    {
        // OnStart and OnStop are protected; a subclass reaches them as the service host does.
        private class Host : MyService
        {
            public void Start() { OnStart(new string[0]); }
            public void Finish() { OnStop(); }
        }

        // The folder OnStart builds: two levels above the service assembly, then Recovery\Tool.
        private readonly string recoveryDir = Path.Combine(
            Path.GetDirectoryName(Path.GetDirectoryName(typeof(MyService).Assembly.Location)), "Recovery");

        public void Dispose()
        {
            Registry.LocalMachine.DeleteSubKeyTree(GlobalParams.REG_PATH, false);
            try { Directory.Delete(recoveryDir, true); } catch (IOException) { }
        }

        [Fact]
        public void CloudStartLaunchesRecoveryToolUpdateCheck()
        {
            var tool = Path.Combine(recoveryDir, "Tool", "RecoveryTool.exe");
            var ran = Path.Combine(recoveryDir, "Tool", "ran");
            Directory.CreateDirectory(Path.GetDirectoryName(tool));
            File.WriteAllText(tool, "#!/bin/sh\necho \"$@\" > \"$(dirname \"$0\")/ran\"\n");
            Process.Start("chmod", "+x \"" + tool + "\"").WaitForExit();
            using (var key = Registry.LocalMachine.CreateSubKey(GlobalParams.REG_PATH))
            {
                key.SetValue(GlobalParams.CLOUD, 1);
            }

            var service = new Host();
            service.Start();
            service.Finish();

            // The tool is not awaited by the service, so wait for its mark.
            for (int i = 0; i < 100 && !File.Exists(ran); i++) Thread.Sleep(100);
            Assert.Equal("/UpdateCheck", File.ReadAllText(ran).Trim());
        }
    }
}
