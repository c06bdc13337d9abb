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
            store.Initialize(m => { });
            Assert.True(File.Exists(AutoDailyDevKit.GlobalParams.UserStoragePath));

            var settings = UserSettings.GetDefault(new PolicyInfo());
            settings.Comment = "本日の作業メモ";
            Assert.True(store.WriteUserSetting(settings));
            Assert.True(store.WritePolicyInfo(new ReceivedInfo { flag = 0, clientKey = "CK", policy = new PolicyInfo { c0111 = "UNINSTALL-KEY" } }));

            // Stored encrypted: the plain text is nowhere in the file.
            Assert.DoesNotContain("UNINSTALL-KEY", File.ReadAllText(AutoDailyDevKit.GlobalParams.UserStoragePath));

            UserSettings readSettings;
            ReceivedInfo readInfo;
            Assert.True(store.ReadUserSetting(out readSettings));
            Assert.Equal("本日の作業メモ", readSettings.Comment);
            Assert.True(store.ReadPolicyInfo(out readInfo));
            Assert.Equal("UNINSTALL-KEY", readInfo.policy.c0111);

            // Raw server JSON replaces the stored policy.
            Assert.True(store.WritePolicyInfo("{\"flag\":0,\"message\":\"ok\",\"policy\":{\"t0133\":1}}"));
            Assert.True(store.ReadPolicyInfo(out readInfo));
            Assert.Equal(1, readInfo.policy.t0133);
        }

        [Fact]
        public void CommonFuncReadsAndWritesThroughTheSharedStore()
        {
            UserStorageManager.Instance.Initialize(m => { });

            PolicyInfo policy;
            Assert.False(CommonFunc.ReadPolicy(out policy));

            Assert.True(CommonFunc.WriteReceivedInfo(new ReceivedInfo { flag = 0, policy = new PolicyInfo { c0110 = 2 } }));
            Assert.True(CommonFunc.ReadPolicy(out policy));
            Assert.Equal(2, policy.c0110);

            string path;
            Assert.Null(CommonFunc.ReadUserSettings(out path));
            var settings = UserSettings.GetDefault(policy);
            settings.MonochromePrintNum = 12;
            CommonFunc.WriteUserSettings(settings, out path);
            Assert.Equal(AutoDailyDevKit.GlobalParams.UserStoragePath, path);
            Assert.Equal(12, CommonFunc.ReadUserSettings(out path).MonochromePrintNum);
        }
    }
}
