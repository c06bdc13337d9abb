using System.IO;
using System.Linq;
using AutoDaily.ViewModels;
using AutoDailyDevKit;
using Xunit;

namespace AutoDaily.Tests
{
    public class SettingsTests : SettingFolder
    {
        /// <summary>
        /// SettingsWindowVM reads WPF's DesignerProperties when it is built, so its save command does not run
        /// here; the test saves as that command does.
        /// </summary>
        [Fact]
        public void EditedMailServerRecipientsTitleAndPrinterSettingsAreSaved()
        {
            // The view models below edit GlobalSettings.User, so the saved settings must be in it
            // first.
            var user = GlobalSettings.User = CommonFunc.ReadUserSettings(GlobalSettings.PolicyInfo);
            user.DestAddressList[0].Add(new DestAddress { MailAddress = "must@example.com", Must = true });
            // The policy entry (DEFAULT) holds nulls here, which MailVM cannot show.
            user.CheckedType = EnumSettingType.YAHOO;

            // CheckedType is set before the server fields, so these land in the HOTMAIL entry,
            // which the asserts read as SmtpInfoList[2]. The asserts expect the spaces trimmed on
            // save.
            var mail = new MailVM { CheckedType = EnumSettingType.HOTMAIL, SmtpServerAddress = " smtp.example.jp ", SmtpPortAddress = "2525" };
            // A non-numeric port is expected to be refused, so "2525" stays.
            mail.SmtpPortAddress = "port";
            var daily = (MailReportSettingsVM)mail.Children[0];
            foreach (var address in new[] { "not an address", "to@example.com", "TO@example.com" })
            {
                daily.MailAddress = address;
                daily.SendType = EnumSendType.CC;
                daily.AddMailCommand.Execute(null);
            }
            // The asserts expect both addresses after this, so ItemInfos[0] is not removed.
            daily.DeleteMailCommand.Execute(daily.ItemInfos[0]);
            ((TitleTemplateVM)new TitleVM().Children[0]).MenuItemCommand.Execute(MenuItemCommandType.ADD_DATE);
            var keywords = new PrinterVM().ExcludedKeywords;
            keywords.Input = "社外秘";
            keywords.AddCommand.Execute(null);

            // Saves as the settings window's command would. MakePrintCtrlDat writes the print
            // control file checked last.
            CommonFunc.WriteUserSettings(GlobalSettings.User);
            CommonFunc.MakePrintCtrlDat();

            var saved = CommonFunc.ReadUserSettings(GlobalSettings.PolicyInfo);
            Assert.Equal(EnumSettingType.HOTMAIL, saved.CheckedType);
            Assert.Equal("smtp.example.jp", saved.SmtpInfoList[2].SmtpServerAddress);
            Assert.Equal("2525", saved.SmtpInfoList[2].SmtpPortAddress);
            Assert.Equal(new[] { "must@example.com", "to@example.com" }, saved.DestAddressList[0].Select(d => d.MailAddress));
            Assert.Equal(EnumSendType.CC, saved.DestAddressList[0][1].SendType);
            Assert.EndsWith(" %DATE%", saved.TitleTemplate[0]);
            Assert.Equal(new[] { "社外秘" }, saved.KeywordExclusionList);
            // The keyword must reach the print control file's JSON under ExceptKeyWordList.
            Assert.Contains("\"ExceptKeyWordList\":[\"社外秘\"]", File.ReadAllText(GlobalParams.PrintCtrlDatPath));
        }

        /// <summary>
        /// 009's Apply writes the administrator's settings with SerializeByPassword; the stand-alone client takes
        /// them in when it reads its settings and saves them, keeping its own [IgnoreImporting] values. A change
        /// the user saves afterwards stands until 009 applies again.
        /// </summary>
        [Fact]
        public void AdministratorSettingsAreTakenInAndSavedExceptTheIgnoredOnes()
        {
            var admin = UserSettings.GetDefault(GlobalSettings.PolicyInfo);
            admin.MaxMonochromePrintNum = "30";
            admin.ForceWatermarkText = "社外秘";
            admin.MonochromePrintNum = 99;
            // The user's own 5 is saved first, so the test can show it wins over the
            // administrator's 99.
            GlobalSettings.User.MonochromePrintNum = 5;
            CommonFunc.WriteUserSettings(GlobalSettings.User);
            // Written with AutoDailyDevKit's CommonFunc. The other calls in this class use the
            // client's CommonFunc.
            Assert.True(AutoDailyDevKit.CommonFunc.SerializeByPassword(admin, AutoDailyDevKit.GlobalParams.AdminUserSettingsFilePath));
            try
            {
                // Reading takes in the administrator file and saves the result. TalviRia's reader
                // then sees what reached the disk.
                CommonFunc.ReadUserSettings(GlobalSettings.PolicyInfo);
                string path;
                var saved = TalviRia.CommonFunc.ReadUserSettings(out path);
                Assert.Equal("30", saved.MaxMonochromePrintNum);
                Assert.Equal("社外秘", saved.ForceWatermarkText);
                Assert.Equal(5, saved.MonochromePrintNum);

                saved.ForceWatermarkText = "自分";
                CommonFunc.WriteUserSettings(saved);
                saved.LastDateTime = System.DateTime.Now;
                Assert.Equal("自分", CommonFunc.ReadUserSettings(GlobalSettings.PolicyInfo).ForceWatermarkText);
                // A newer LastDateTime on the administrator file makes it apply again over the
                // user's change.
                admin.LastDateTime = System.DateTime.Now;
                Assert.True(AutoDailyDevKit.CommonFunc.SerializeByPassword(admin, AutoDailyDevKit.GlobalParams.AdminUserSettingsFilePath));
                Assert.Equal("社外秘", CommonFunc.ReadUserSettings(GlobalSettings.PolicyInfo).ForceWatermarkText);
            }
            finally
            {
                // Removed so that later tests do not take in these administrator values.
                File.Delete(AutoDailyDevKit.GlobalParams.AdminUserSettingsFilePath);
            }
        }
    }
}
