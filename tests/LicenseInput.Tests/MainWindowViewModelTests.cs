using System;
using System.Collections.Generic;
using AutoDailyDevKit;
using LicenseInput.ViewModels;
using Livet.Messaging.Windows;
using Microsoft.Win32;
using Xunit;

namespace LicenseInput.Tests
{
    /// <summary>
    /// Same collection as the service start test, as both write and delete REG_PATH.
    /// </summary>
    [Collection("registry")]
    public class MainWindowViewModelTests : IDisposable
    {
        public void Dispose()
        {
            Registry.LocalMachine.DeleteSubKeyTree(GlobalParams.REG_PATH, false);
            // OK sets the exit code meant for 014; the test host must not end with it.
            Environment.ExitCode = 0;
        }

        private static object StoredKey()
        {
            return Registry.GetValue(@"HKEY_LOCAL_MACHINE\" + GlobalParams.REG_PATH, "LicenseKey", null);
        }

        [Fact]
        public void OkStoresOnlyATwentyCharacterKeyAndClosesTheWindow()
        {
            var vm = new MainWindowViewModel();
            var closes = new List<WindowActionMessage>();
            vm.Messenger.Raised += (s, e) => closes.Add((WindowActionMessage)e.Message);

            // 19 characters: refused, so nothing is stored.
            vm.LicenseKey = new string('x', 19);
            vm.OKCommand.Execute(null);
            Assert.Null(StoredKey());

            // 22 characters with the spaces; the stored value shows they are trimmed before the
            // length check.
            vm.LicenseKey = " " + new string('x', 20) + " ";
            vm.OKCommand.Execute(null);
            Assert.Equal(new string('x', 20), StoredKey());

            // Both OKs close the window, the refused one as well.
            Assert.Equal(2, closes.Count);
            Assert.All(closes, m => Assert.Equal("Close", m.MessageKey));
            Assert.All(closes, m => Assert.Equal(WindowAction.Close, m.Action));
        }
    }
}
