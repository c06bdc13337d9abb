using System;
using System.IO;
using AutoDaily.StorageManager;
using AutoDailyDevKit;
using Gardalix.AdminSettings;
using GlobalParams = AutoDailyDevKit.GlobalParams;
using Microsoft.Win32;
using Xunit;

// The settings live in the per-user folder, the install folder and the registry: process-wide state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GardalixAdminSettings.Tests
{
    /// <summary>
    /// A fresh per-user folder (XDG_DATA_HOME) holding the user store, the device-filter file in it,
    /// and no admin files beside the assemblies; the HKCU settings key and the OEM are reset on Dispose.
    /// </summary>
    [Collection("registry")]
    public abstract class AdminFolder : IDisposable
    {
        private static readonly string SettingsKey = GlobalParams.REG_PATH + @"\Settings";
        private readonly string root = Path.Combine(Path.GetTempPath(), "adminsettings-" + Guid.NewGuid().ToString("N"));
        private readonly string previous = Environment.GetEnvironmentVariable("XDG_DATA_HOME");

        protected AdminFolder()
        {
            Directory.CreateDirectory(root);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", root);
            typeof(FltSettingFileIO).GetField(nameof(FltSettingFileIO.PATH_NAME)).SetValue(null, Path.Combine(root, "CALVETO.DevCtl", "deviceconf.dat"));
            UserStorageManager.Instance.Initialize(m => { }, GlobalParams.SettingFolderPath);
            DeleteAdminFiles();
        }

        protected static void Store(UserSettings settings)
        {
            Assert.True(UserStorageManager.Instance.WriteUserSetting(settings));
        }

        private static void DeleteAdminFiles()
        {
            File.Delete(GlobalParams.AdminPasswordSettingsFilePath);
            File.Delete(GlobalParams.AdminUserSettingsFilePath);
        }

        public void Dispose()
        {
            DeleteAdminFiles();
            Registry.CurrentUser.DeleteSubKeyTree(SettingsKey, false);
            GlobalSettings.OemType = OemType.GARDALIX;
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", previous);
            try { Directory.Delete(root, true); } catch (IOException) { }
        }
    }
}
