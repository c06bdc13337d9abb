/*
 * Adds a Key made by joining vendor, product and serial number with hyphens. The list shows it and
 * the copy button copies it.
 */
using System.Windows;


namespace SerialViewer
{
    class DeviceInfo : NorlaDor.UsbUtility.UsbDeviceInfo
    {
        public string Key
        {
            get { return this.VendorName + "-" + this.ProductName + "-" + this.SerialNumber; }
        }

        public override string ToString()
        {
            string driveName = Key;
            if (!string.IsNullOrEmpty(this.DriveName))
            {
                // An example is "V-P-123" with drive E giving "V-P-123 (E:)". Without a drive name
                // the result is the Key alone.
                driveName += " (" + this.DriveName + ":)";
            }
            
            return driveName;
        }
    }
}
