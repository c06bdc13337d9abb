/*
 * Describes one memory module by location, capacity, vendor and serial number, all text set once
 * in the constructor.
 */
namespace TalviRia
{
    public class MemoryInfo
    {
        /// <summary>
        /// No value is parsed or checked.
        /// </summary>
        public MemoryInfo(string location, string capacity, string vendor, string serialNumber)
        {
            this.Location = location;
            this.Capacity = capacity;
            this.Vendor = vendor;
            this.SerialNumber = serialNumber;
        }

        public string Location { get; private set; }
        public string Capacity { get; private set; }
        public string Vendor { get; private set; }
        public string SerialNumber { get; private set; }
    }
}
