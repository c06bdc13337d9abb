using adjson;
using Xunit;

namespace AutoDailyDevKit.Tests
{
    public class SettingsModelTests
    {
        private static PolicyInfo Policy()
        {
            var policy = new PolicyInfo
            {
                c0202 = "山田", c0203 = "yamada@example.jp", c0204 = "smtp.example.jp", c0205 = "587",
                c0208 = 2, c0209 = 1, c0210 = 2, c0125 = "pop.example.jp", c0126 = "110",
                s0118 = 1, s0119 = 0, s0120 = 1, s0121 = 2, s0122 = 18, s0123 = 30,
                s0125 = "営業部", s0110 = 1, s0113 = "社外秘", s0104 = 1, s0106 = "100", s0178 = 1,
                c0123 = 9, c0134 = new[] { "Mono-1" }, s0115 = new[] { "給与" }, s0117 = new[] { "Printer-A" }, s0130 = 1,
            };
            policy.s03.day_to = new[] { "boss@example.jp" };
            policy.s03.week_to = new[] { "team@example.jp" };
            return policy;
        }

        [Fact]
        public void DefaultSettingsTakeThePolicyValues()
        {
            var settings = UserSettings.GetDefault(Policy());

            // Only the DEFAULT entry of SmtpInfoList is filled from the policy.
            var fromPolicy = settings.SmtpInfoList[(int)EnumSettingType.DEFAULT];
            Assert.Equal("smtp.example.jp", fromPolicy.SmtpServerAddress);
            Assert.Equal(1, fromPolicy.SmtpOverSslSelectedIndex);
            Assert.Equal(0, fromPolicy.StartTlsSelectedIndex);
            Assert.True(fromPolicy.PopBeforeSmtp);
            // Ones and zeros in the policy become true and false, in order.
            Assert.Equal(new[] { true, false, true }, settings.SubmitReport);
            Assert.Equal(EnumSubmitTimeType.SPECIFIED_TIME, settings.SubmitTimeType);
            Assert.Equal(18, settings.SpecificHour);
            // The title is "DailyReport : " followed by s0125.
            Assert.Equal("DailyReport : 営業部", settings.TitleTemplate[0]);
            Assert.Equal("社外秘", settings.WatermarkPrintInfoList[0].Text);
            Assert.Equal("boss@example.jp", settings.DestAddressList[0][0].MailAddress);
            Assert.Equal("team@example.jp", settings.DestAddressList[1][0].MailAddress);
            Assert.True(settings.HideTaskTrayIcon);
            Assert.True(settings.AllClipboardOff);
            Assert.Equal(2, settings.UpdateType);   // out of 1..3 falls back to 2
            Assert.Equal(new[] { "給与" }, settings.KeywordExclusionList);
            Assert.Equal(new[] { "Printer-A" }, settings.PrinterExclusionList);
        }

        [Fact]
        public void UpdateReappliesAPolicyAndKeepsUserAddresses()
        {
            var settings = UserSettings.GetDefault(new PolicyInfo());
            settings.DestAddressList[0].Add(new DestAddress { MailAddress = "me@example.jp", SendType = EnumSendType.CC, Must = false });
            settings.DestAddressList[0].Add(new DestAddress { MailAddress = "old@example.jp", SendType = EnumSendType.TO, Must = true });

            var policy = Policy();
            // 0 here gives OVER_DAY, where 2 in Policy() gives SPECIFIED_TIME.
            policy.s0121 = 0;
            // Update keeps the user's non-must addresses, drops the old must ones and adds the
            // policy's addresses as must.
            settings.Update(policy);

            Assert.Equal("yamada@example.jp", settings.SmtpInfoList[(int)EnumSettingType.DEFAULT].MailAddress);
            Assert.Equal(EnumSubmitTimeType.OVER_DAY, settings.SubmitTimeType);
            Assert.Equal(new[] { "給与" }, settings.KeywordExclusionList);
            Assert.Contains(settings.DestAddressList[0], d => d.MailAddress == "me@example.jp");
            Assert.DoesNotContain(settings.DestAddressList[0], d => d.MailAddress == "old@example.jp");
            Assert.Contains(settings.DestAddressList[0], d => d.MailAddress == "boss@example.jp" && d.Must);
        }

        [Fact]
        public void WpdFunctionFollowsUseAndMode()
        {
            // When not in use the result is 0 whatever the mode. In use: Accessable 0, Disable 1,
            // ReadOnly 2.
            Assert.Equal(0, new FltSetting { Uses = false, WpdMode = UsbMode.Disable }.GetWpdFuncValue());
            Assert.Equal(0, new FltSetting { Uses = true, WpdMode = UsbMode.Accessable }.GetWpdFuncValue());
            Assert.Equal(2, new FltSetting { Uses = true, WpdMode = UsbMode.ReadOnly }.GetWpdFuncValue());
            Assert.Equal(1, new FltSetting { Uses = true, WpdMode = UsbMode.Disable }.GetWpdFuncValue());
        }
    }
}
