/*
 * Identifies one sound device by vendor name and product name, fixed at construction.
 */
namespace TalviRia
{
    public class SoundInfo
    {
        public SoundInfo(string vendorName, string productName)
        {
            this.VendorName = vendorName;
            this.ProductName = productName;
        }

        public string VendorName { get; private set; }
        public string ProductName { get; private set; }
    }
}
