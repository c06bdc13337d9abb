using System;
using Microsoft.Win32;
using Xunit;

namespace AutoDailyDevKit.Tests
{
    [Collection("registry")]
    public class DeviceControlTests : IDisposable
    {
        public void Dispose()
        {
            Registry.LocalMachine.DeleteSubKeyTree(GlobalParams.RemovableStorageDevices, false);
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
            Assert.Null(Registry.LocalMachine.OpenSubKey(GlobalParams.WPD_SETTINGS_PATH_1));
        }
    }
}
