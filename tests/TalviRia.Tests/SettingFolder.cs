using System;
using System.IO;
using Xunit;

// The stores live under the per-user settings folder, which is process-wide state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TalviRia.Tests
{
    /// <summary>
    /// Points the per-user data folder (Mono reads XDG_DATA_HOME) at a fresh temp folder, so
    /// AutoDailyDevKit.GlobalParams.SettingFolderPath is empty for each test class.
    /// </summary>
    public abstract class SettingFolder : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "talviria-" + Guid.NewGuid().ToString("N"));
        private readonly string previous = Environment.GetEnvironmentVariable("XDG_DATA_HOME");

        protected SettingFolder()
        {
            Directory.CreateDirectory(root);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", root);
        }

        protected static string Setting(string name)
        {
            return AutoDailyDevKit.GlobalParams.SettingFolderPath + name;
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", previous);
            try { Directory.Delete(root, true); } catch (IOException) { }
        }
    }
}
