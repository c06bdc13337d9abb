using System;
using Microsoft.Win32;
using Xunit;

namespace AutoDailyDevKit.Tests
{
    /// <summary>
    /// Shares the "registry" collection with ServerSettingsTests, so tests that write HKLM never
    /// run at the same time.
    /// </summary>
    [Collection("registry")]
    public class DeviceControlTests : IDisposable
    {
        public void Dispose()
        {
            // false: a key this test never created is not an error.
            Registry.LocalMachine.DeleteSubKeyTree(GlobalParams.RemovableStorageDevices, false);
            Registry.LocalMachine.DeleteSubKeyTree(@"Software\Policies\Microsoft\Windows\DeviceInstall", false);
            Registry.LocalMachine.DeleteSubKeyTree(GlobalParams.USB_SETTINGS_PATH_2, false);
            Registry.LocalMachine.DeleteSubKeyTree(GlobalParams.SD_SETTINGS_PATH, false);
        }

        [Fact]
        public void UsbModeOneIsWrittenWithItsWhitelistAndThenReportedUnchanged()
        {
            var whiteList = new[] { @"USBSTOR\DiskVendor_Product_1.00" };

            CommonFunc.SetUsbFunc(1, Registry.LocalMachine);
            NorlaDor.UsbUtility.EnableWhitelistUsbDevice(whiteList, Registry.LocalMachine);
            // Mode 1 with the same whitelist reads back as unchanged. A different list or a
            // different mode counts as changed.
            Assert.False(CommonFunc.CheckIfUsbSettingIsDifferent(1, whiteList));
            Assert.True(CommonFunc.CheckIfUsbSettingIsDifferent(1, new[] { @"USBSTOR\DiskOther" }));
            Assert.True(CommonFunc.CheckIfUsbSettingIsDifferent(2, new string[] { }));

            CommonFunc.SetUsbFunc(0, Registry.LocalMachine);
            NorlaDor.UsbUtility.DisableWhitelistUsbDevice(Registry.LocalMachine);
            Assert.False(CommonFunc.CheckIfUsbSettingIsDifferent(0, new string[] { }));
            // Once mode 0 is written and the whitelist disabled, the earlier mode-1 settings count
            // as different.
            Assert.True(CommonFunc.CheckIfUsbSettingIsDifferent(1, whiteList));
        }

        [Fact]
        public void WpdDevicesAreForbiddenAndAllowed()
        {
            CommonFunc.ForbitWpdDevice(true, Registry.LocalMachine);
            Assert.False(CommonFunc.CheckIfWpdSettingIsDifferent(1));
            Assert.True(CommonFunc.CheckIfWpdSettingIsDifferent(0));
            Assert.True(CommonFunc.CheckIfWpdSettingIsDifferent(2));

            CommonFunc.ForbitWpdDevice(false, Registry.LocalMachine);
            Assert.False(CommonFunc.CheckIfWpdSettingIsDifferent(0));
            // Allowing WPD removes the key rather than writing a value into it.
            Assert.Null(Registry.LocalMachine.OpenSubKey(GlobalParams.WPD_SETTINGS_PATH_1));
        }
    }
}
