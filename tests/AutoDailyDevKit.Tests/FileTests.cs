using System.IO;
using adjson;
using Newtonsoft.Json;
using NorlaDor;
using Xunit;

namespace AutoDailyDevKit.Tests
{
    public class FileTests
    {
        [Fact]
        public void PolicyFileIsReadPlainAndEncryptedAndRejectedWhenFlaggedOrBroken()
        {
            using (var dir = new TempFolder())
            {
                // The same JSON is written both plain and encrypted with FILE_PASSWORD, so one
                // policy serves both reads.
                var json = JsonConvert.SerializeObject(new ReceivedInfo { flag = 0, policy = new PolicyInfo { c0204 = "smtp.example.jp", s0177 = 120 } });
                File.WriteAllText(dir.File("plain.dat"), json);
                Utility.WriteToFile(json, dir.File("cipher.dat"), GlobalParams.FILE_PASSWORD);
                File.WriteAllText(dir.File("flagged.dat"), "{\"flag\":1,\"policy\":{\"c0204\":\"x\"}}");
                File.WriteAllText(dir.File("broken.dat"), "{\"flag\":0,");

                PolicyInfo policy;
                Assert.True(CommonFunc.ReadPolicy(dir.File("plain.dat"), false, out policy));
                Assert.Equal("smtp.example.jp", policy.c0204);
                Assert.True(CommonFunc.ReadPolicy(dir.File("cipher.dat"), out policy));
                Assert.Equal(120, policy.s0177);

                // A nonzero flag makes the read fail, but an empty PolicyInfo is still handed
                // back, not null.
                Assert.False(CommonFunc.ReadPolicy(dir.File("flagged.dat"), false, out policy));
                Assert.NotNull(policy);
                Assert.Null(policy.c0204);
                Assert.False(CommonFunc.ReadPolicy(dir.File("broken.dat"), false, out policy));
                // The plain file read with true fails, while the two-argument overload reads the
                // encrypted file.
                Assert.False(CommonFunc.ReadPolicy(dir.File("plain.dat"), true, out policy));
            }
        }

        [Fact]
        public void GmailOAuthClientFileIsRead()
        {
            using (var dir = new TempFolder())
            {
                Utility.WriteToFile("{\"installed\":{\"client_id\":\"123.apps\",\"client_secret\":\"s3\"}}", dir.File("gmail.dat"), GlobalParams.FILE_PASSWORD);

                GmailOAuthInfo info;
                Assert.True(CommonFunc.ReadGmailOAuthInfo(dir.File("gmail.dat"), out info));
                Assert.Equal("123.apps", info.installed.client_id);
                Assert.Equal("s3", info.installed.client_secret);
                // A missing file gives false rather than an exception.
                Assert.False(CommonFunc.ReadGmailOAuthInfo(dir.File("missing.dat"), out info));
            }
        }

        [Fact]
        public void SettingsObjectRoundTripsByPassword()
        {
            using (var dir = new TempFolder())
            {
                var setting = new FltSetting { Uses = true, UsbMode = UsbMode.ReadOnly, WpdMode = UsbMode.Accessable };
                setting.WhiteList.Add(new FltWhiteListInfo { Serial = "0123ABC", Comment = "総務" });

                Assert.True(CommonFunc.SerializeByPassword(setting, dir.File("conf.dat")));
                // The serial must not appear in the file as plain text.
                Assert.DoesNotContain("0123ABC", File.ReadAllText(dir.File("conf.dat")));

                var read = CommonFunc.DeserializeByPassword(new FltSetting(), dir.File("conf.dat"));
                Assert.Equal(UsbMode.ReadOnly, read.UsbMode);
                Assert.Equal("総務", read.WhiteList[0].Comment);
                // A missing file gives null.
                Assert.Null(CommonFunc.DeserializeByPassword(new FltSetting(), dir.File("none.dat")));
            }
        }
    }
}
