using System;
using System.IO;
using AutoDailyDevKit;
using Microsoft.Win32;
using Xunit;

namespace RecoveryTool.Tests
{
    /// <summary>
    /// One temp folder stands for this machine: the install folder (the registry's default
    /// value), %LOCALAPPDATA% and the common application data folder, which Mono fixes at
    /// /usr/share; the two read-only paths the tool takes from there are pointed into it.
    /// </summary>
    [Collection("registry")]
    public abstract class MachineTest : IDisposable
    {
        protected static readonly string Root = Path.Combine(Path.GetTempPath(), "rt-" + Guid.NewGuid().ToString("N"));
        protected static readonly string Install = Path.Combine(Root, "install");
        protected static readonly string Local = Path.Combine(Root, "local");

        protected MachineTest()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Local);
            Environment.SetEnvironmentVariable("LOCALAPPDATA", Local);
            Directory.CreateDirectory(Path.Combine(Install, "Recovery"));
            Directory.CreateDirectory(Path.Combine(Install, "Service"));
            SetRegistry("", Install);
            SetRegistry("OemType", 1);
            SetRegistry("accountId", "acc-01");
            SetRegistry("clientKey", "CK-42");
            typeof(Constants.File).GetField(nameof(Constants.File.recoveryInfoFilePath)).SetValue(null, Path.Combine(Root, "common", "recoveryInfo.xml"));
            typeof(FltSettingFileIO).GetField(nameof(FltSettingFileIO.DATA_DIR)).SetValue(null, Path.Combine(Root, "common", "CALVETO.DevCtl"));
            Directory.CreateDirectory(FltSettingFileIO.DATA_DIR);
        }

        protected static void SetRegistry(string name, object value)
        {
            using (var key = Registry.LocalMachine.CreateSubKey(Constants.Registry.localMachinePath))
            {
                key.SetValue(name, value);
            }
        }

        public void Dispose()
        {
            Registry.LocalMachine.DeleteSubKeyTree(Constants.Registry.localMachinePath, false);
            Directory.Delete(Root, true);
        }
    }
}
