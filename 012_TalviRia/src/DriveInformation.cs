/*
 * Describes one drive by letter, file system, capacity, free space, description, serial number and
 * a protection status byte, all read-only once constructed.
 */
namespace TalviRia
{
    public class DriveInformation
    {
        /// <summary>
        /// Capacity and free space arrive as strings, so any unit or formatting is whatever the
        /// caller produced.
        /// </summary>
        public DriveInformation(string driveLetter, string fileSystem, string capacity, string freeSpace, string description, string serialNumber, byte protectionStatus)
        {
            this.DriveLetter = driveLetter;
            this.FileSystem = fileSystem;
            this.Capacity = capacity;
            this.FreeSpace = freeSpace;
            this.Description = description;
            this.SerialNumber = serialNumber;
            this.ProtectionStatus = protectionStatus;
        }

        public string DriveLetter { get; private set; }
        public string FileSystem { get; private set; }
        public string Capacity { get; private set; }
        public string FreeSpace { get; private set; }
        public string Description { get; private set; }
        public string SerialNumber { get; private set; }
        /// <summary>
        /// Stored as the raw byte given; this class gives its values no meaning.
        /// </summary>
        public byte ProtectionStatus { get; private set; }
    }
}
