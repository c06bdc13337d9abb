using System;
using System.Diagnostics;
using System.IO;
using NorlaDor;
using Xunit;

namespace NorlaDor.Tests
{
    public class UsbUtilityTests : IDisposable
    {
        /// <summary>
        /// A GUID per instance gives each test its own folder, since xUnit builds one instance per
        /// test and Dispose deletes it.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "usbutility-" + Guid.NewGuid().ToString("N"));

        public UsbUtilityTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        [Fact]
        public void RemoveAllUsbStorageReportsRemovedOnRebootFromRemove()
        {
            // devcon lists the stick with findall; its Remove answers that the stick goes on reboot.
            var devcon = Path.Combine(dir, "devcon");
            // Remove echoes back whatever ID it is given, so the flag can come only from the
            // "Removed on reboot" reply text.
            File.WriteAllText(devcon, "#!/bin/sh\n"
                + "[ \"$1\" = findall ] && printf '%s\\n' 'USBSTOR\\DISK&VEN_ACME&PROD_STICK&REV_1.00\\7&1A&0 : ACME Stick' '1 matching device(s) found.'\n"
                + "[ \"$1\" = Remove ] && printf '%s\\n' \"$2: Removed on reboot\" '1 device(s) are ready to be removed.'\n"
                + "exit 0\n");
            // Without the execute bit the process cannot start; chmod assumes a Unix host.
            Process.Start("chmod", "+x \"" + devcon + "\"").WaitForExit();

            bool removedOnRebootExist;
            UsbUtility.RemoveAllUsbStorage(devcon, out removedOnRebootExist);

            Assert.True(removedOnRebootExist);
        }
    }
}
