using System;
using System.IO;

namespace AutoDailyDevKit.Tests
{
    /// <summary>
    /// A fresh folder under the temp path, removed on Dispose.
    /// </summary>
    public class TempFolder : IDisposable
    {
        /// <summary>
        /// A GUID in the name keeps folders of different tests apart.
        /// </summary>
        public string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "adk-" + Guid.NewGuid().ToString("N"));

        public TempFolder()
        {
            Directory.CreateDirectory(Path);
        }

        public string File(string name)
        {
            return System.IO.Path.Combine(Path, name);
        }

        public void Dispose()
        {
            // Cleanup failures are ignored so they do not hide the test's own result.
            try { Directory.Delete(Path, true); } catch (IOException) { }
        }
    }
}
