using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using adjson;
using AutoDailyDevKit;
using Gardalix.AdminSettings;
using GlobalParams = AutoDailyDevKit.GlobalParams;
using Gardalix.AdminSettings.Properties;
using Gardalix.AdminSettings.ViewModels;
using Livet.Messaging;
using NorlaDor;
using Xunit;

namespace GardalixAdminSettings.Tests
{
    public class MainWindowViewModelTests : AdminFolder
    {
        [Fact]
        public void AppliedSettingsReachTheSettingsFileTheFilterFileAndTheTrayIconValue()
        {
            Store(UserSettings.GetDefault(new PolicyInfo()));
            FltSettingFileIO.Save(FltSettingFileIO.PATH_NAME, new FltSetting
            {
                Uses = true,
                UsbMode = UsbMode.ReadOnly,
                WhiteList = { new FltWhiteListInfo { Serial = "Old-Disk-0001", Comment = "旧" } }
            });

            var vm = new MainWindowViewModel();
            Assert.Equal(UsbMode.ReadOnly, vm.UsbMode);
            Assert.Equal("Old-Disk-0001", vm.RegisteredDeviceList.Single().Serial);

            vm.MaxMonochromePrintNum = "30";
            vm.ComboBoxSelectedIndex = 2;
            vm.ForceWatermark = true;
            vm.ForceWatermarkText = "社外秘";
            vm.HideTaskTrayIcon = true;
            vm.UpdateType = EnumUpdateType.NO_UPDATE;
            vm.UsbMode = UsbMode.Disable;
            vm.CDvdMode = UsbMode.ReadOnly;
            vm.WpdMode = UsbMode.Accessable;
            vm.RegisteredDeviceList.Add(new FltWhiteListInfo { Serial = "Acme-Stick-0042", Comment = "総務" });
            vm.Messenger.Raised += (s, e) => ((ConfirmationMessage)e.Message).Response = true;
            vm.RegisteredDeviceListSelIndex = 0;
            vm.RemoveCommand.Execute(null);
            Assert.True(vm.RestrictPrinting);

            // What follows the writes, the mailslot to the device-control service (kernel32), is Windows-only.
            Assert.Throws<EntryPointNotFoundException>(() => vm.ReflectSettings());

            var saved = CommonFunc.DeserializeByPassword(new UserSettings(), GlobalParams.AdminUserSettingsFilePath);
            Assert.Equal("30", saved.MaxColorPrintNum);
            Assert.Equal(2, saved.ActionWhenMax);
            Assert.True(saved.ForceWatermark);
            Assert.Equal("社外秘", saved.ForceWatermarkText);
            Assert.Equal((int)EnumUpdateType.NO_UPDATE, saved.UpdateType);
            var filter = FltSettingFileIO.Load(FltSettingFileIO.PATH_NAME);
            Assert.Equal(new[] { UsbMode.Disable, UsbMode.ReadOnly, UsbMode.Accessable }, new[] { filter.UsbMode, filter.CDvdMode, filter.WpdMode });
            Assert.Equal("Acme-Stick-0042", filter.WhiteList.Single().Serial);
            int hide;
            Assert.True(RegistryUtility.ReadFromRegCU(GlobalParams.REG_PATH + @"\Settings", "HideTaskTrayIcon", out hide));
            Assert.Equal(1, hide);
        }

        // Opens the main view model and answers its password window with the typed text.
        private static List<InteractionMessage> StartWith(string typed, out PasswordWindowViewModel window)
        {
            var raised = new List<InteractionMessage>();
            PasswordWindowViewModel shown = null;
            var vm = new MainWindowViewModel();
            vm.Messenger.Raised += (s, e) =>
            {
                raised.Add(e.Message);
                var transition = e.Message as TransitionMessage;
                if (transition != null)
                {
                    shown = (PasswordWindowViewModel)transition.ViewModel;
                    shown.Password = typed;
                    shown.OK();
                }
            };
            vm.Initialize();
            window = shown;
            return raised;
        }

        [Fact]
        public void FirstPasswordIsStoredAndAWrongOneLaterIsRefused()
        {
            Store(UserSettings.GetDefault(new PolicyInfo()));
            GlobalSettings.OemType = OemType.AHKUNHR;
            PasswordWindowViewModel window;

            Assert.Single(StartWith("abc123!x", out window));
            Assert.True(window.FirstTime);
            Assert.DoesNotContain("abc123!x", File.ReadAllText(GlobalParams.AdminPasswordSettingsFilePath));

            var wrong = StartWith("abc123!y", out window);
            Assert.False(window.FirstTime);
            Assert.Equal(Resources.UiMsgPasswordIsWrong, wrong.OfType<ConfirmationMessage>().Single().Text);
            Assert.Equal("Close", wrong.Last().MessageKey);

            Assert.Single(StartWith("abc123!x", out window));
        }
    }
}
