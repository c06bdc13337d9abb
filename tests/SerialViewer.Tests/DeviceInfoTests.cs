using Xunit;

namespace SerialViewer.Tests
{
    public class DeviceInfoTests
    {
        [Fact]
        public void CopiedKeyIsVendorProductSerialAndIsWhatTheListShows()
        {
            // As ReloadDeviceList makes it: an "empty" product became "", and no drive name is kept.
            var device = new DeviceInfo { VendorName = "Acme", ProductName = "", SerialNumber = "0042" };

            Assert.Equal("Acme--0042", device.Key);
            Assert.Equal(device.Key, device.ToString());
        }
    }
}
