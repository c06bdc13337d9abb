using System.IO;
using adjson;
using AutoDaily.StorageManager;
using AutoDailyDevKit;
using Xunit;

namespace TalviRia.Tests
{
    public class UserStorageTests : SettingFolder
    {
        [Fact]
        public void SettingsAndPolicyAreStoredEncryptedAndReadBack()
        {
            var store = new UserStorageManager();
            // The callback does nothing; the test checks only that the store file gets created.
            store.Initialize(m => { });
            Assert.True(File.Exists(AutoDailyDevKit.GlobalParams.UserStoragePath));

            // Defaults are built from an empty PolicyInfo.
            var settings = UserSettings.GetDefault(new PolicyInfo());
            settings.Comment = "本日の作業メモ";
            Assert.True(store.WriteUserSetting(settings));
            Assert.True(store.WritePolicyInfo(new ReceivedInfo { flag = 0, clientKey = "CK", policy = new PolicyInfo { c0111 = "UNINSTALL-KEY" } }));

            // Stored encrypted: the plain text is nowhere in the file.
            Assert.DoesNotContain("UNINSTALL-KEY", File.ReadAllText(AutoDailyDevKit.GlobalParams.UserStoragePath));

            UserSettings readSettings;
            ReceivedInfo readInfo;
            // Reading back both entries shows that settings and policy share one file without
            // overwriting each other.
            Assert.True(store.ReadUserSetting(out readSettings));
            Assert.Equal("本日の作業メモ", readSettings.Comment);
            Assert.True(store.ReadPolicyInfo(out readInfo));
            Assert.Equal("UNINSTALL-KEY", readInfo.policy.c0111);

            // Raw server JSON replaces the stored policy.
            Assert.True(store.WritePolicyInfo("{\"flag\":0,\"message\":\"ok\",\"policy\":{\"t0133\":1}}"));
            Assert.True(store.ReadPolicyInfo(out readInfo));
            Assert.Equal(1, readInfo.policy.t0133);
        }
    }
}
