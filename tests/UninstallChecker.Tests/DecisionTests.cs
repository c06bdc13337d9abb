using System;
using System.IO;
using adjson;
using AutoDaily.StorageManager;
using Xunit;

namespace UninstallChecker.Tests
{
    /// <summary>
    /// The policy comes from the user store (012) under the per-user settings folder, which
    /// Mono takes from XDG_DATA_HOME: a fresh temp folder here.
    /// </summary>
    public class DecisionTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "uc-" + Guid.NewGuid().ToString("N"));
        private readonly string previous = Environment.GetEnvironmentVariable("XDG_DATA_HOME");

        public DecisionTests()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", root);
            UserStorageManager.Instance.Initialize(m => { }, AutoDailyDevKit.GlobalParams.SettingFolderPath);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", previous);
            Directory.Delete(root, true);
        }

        private static void StorePolicy(int c0110, string c0111)
        {
            Assert.True(TalviRia.CommonFunc.WriteReceivedInfo(new ReceivedInfo { flag = 0, policy = new PolicyInfo { c0110 = c0110, c0111 = c0111 } }));
        }

        [Fact]
        public void UninstallIsBlockedOnlyWhenTheCheckIsOnAndTheKeyDiffers()
        {
            int asked = 0;
            Func<string, int> decide = key => UninstallDecision.Decide(() => { asked++; return key; });

            Assert.Equal(1, decide("wrong"));           // no policy
            StorePolicy(0, "Remove-Me-2026");
            Assert.Equal(1, decide("wrong"));           // check off
            Assert.Equal(0, asked);

            StorePolicy(2, "Remove-Me-2026");
            Assert.Equal(1, decide("remove-me-2026"));  // case is ignored
            Assert.Equal(0, decide("Remove-Me-2027"));
            Assert.Equal(0, decide(null));              // window closed without OK
            Assert.Equal(3, asked);
        }
    }
}
