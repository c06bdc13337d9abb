/*
 * Manages USB storage on Windows in three ways. It reads a drive's identity through a storage
 * property query sent with DeviceIoControl and through WMI Win32_DiskDrive objects. It writes
 * device installation restriction values into the registry so that only listed hardware IDs may
 * install. It also removes USBSTOR device instances and sets or clears a disk's read-only
 * attribute by running external tools. Drive letters travel as int character codes, so 69 stands
 * for E, and mapping a letter to a WMI disk walks disks, then partitions, then logical disks
 * through GetDriveLetter(ManagementObject); the only settable shared state is the static Message
 * callback.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace NorlaDor
{
    /// <summary>
    /// Every method and field is static, so there is no per-instance state, and a Message handler
    /// set by one caller is seen by all callers.
    /// </summary>
    public class UsbUtility
    {
        // Registry path
        private static readonly string WINDOWS_REG_PATH = @"Software\Policies\Microsoft\Windows";
        /// <summary>
        /// Each path nests inside the one before it, so all of them sit under the Restrictions key;
        /// they are relative and are opened under whatever root is used, LocalMachine in
        /// RewriteAllowDeviceIDs and the caller's rootReg in the enable and disable methods.
        /// </summary>
        private static readonly string DEVICE_INSTALL_REG_PATH = $@"{WINDOWS_REG_PATH}\DeviceInstall";
        private static readonly string RESTRICTIONS_REG_PATH = $@"{DEVICE_INSTALL_REG_PATH}\Restrictions";
        private static readonly string ALLOW_DEVICE_IDS_REG_PATH = $@"{RESTRICTIONS_REG_PATH}\AllowDeviceIDs";
        private static readonly string ALLOW_DEVICE_CLASSES_REG_PATH =
            $@"{RESTRICTIONS_REG_PATH}\AllowDeviceClasses";
        private static readonly string DENIED_POLICY_REG_PATH = $@"{RESTRICTIONS_REG_PATH}\DeniedPolicy";

        /// <summary>
        /// Read by reflection from the SizeConst of the MarshalAs attribute on rawDeviceProperties,
        /// so it follows the struct declaration; if that field or attribute were absent, the static
        /// initializer would throw on first use of the class. It bounds the scan in GetNullPos, and
        /// subtracted from the marshaled struct size it gives the header length that turns driver
        /// offsets into array indexes.
        /// </summary>
        private static readonly int BUF_SIZE = ((MarshalAsAttribute[])typeof(Win32NativeApi.STORAGE_DEVICE_DESCRIPTOR)
            .GetField("rawDeviceProperties").GetCustomAttributes(typeof(MarshalAsAttribute), false))[0].SizeConst;

        /// <summary>
        /// Result record of GetAllUsbDeviceInfos; DriveName is a root path such as E:\ taken from
        /// DriveInfo.Name, and SerialNumber is left empty there.
        /// </summary>
        public class UsbDeviceInfo
        {
            public string DriveName { get; set; }
            public string VendorName { get; set; }

            public string ProductName { get; set; }

            public string SerialNumber { get; set; }
        }

        /// <summary>
        /// Optional sink for diagnostic text: caught exceptions and some failed handle opens are
        /// passed to it as strings, and when it is null that text is dropped, because every call
        /// uses the ?. operator.
        /// </summary>
        public static Action<string> Message { get; set; }

        /// <summary>
        /// Runs the given executable hidden with the given argument string and blocks until it
        /// exits. When outputs is supplied, the whole standard output is handed to it as one string
        /// once the process closes its output. When outputs is null, nothing is captured and no
        /// callback runs. Any exception, such as a missing file, goes to Message instead of
        /// propagating, and in that case the caller's callback does not run either.
        /// </summary>
        public static void ExecuteDevCon(string filePath, string arg, Action<string> outputs = null)
        {
            try
            {
                using (var proc = new Process())
                {
                    proc.StartInfo.FileName = filePath;
                    proc.StartInfo.UseShellExecute = false;
                    // Output is redirected only when a callback will read it; a redirected pipe
                    // that nobody reads could stall the child once it fills.
                    proc.StartInfo.RedirectStandardOutput = outputs != null;
                    proc.StartInfo.RedirectStandardInput = false;
                    proc.StartInfo.CreateNoWindow = true;
                    proc.StartInfo.Arguments = arg;
                    proc.Start();
                    if (outputs != null)
                    {
                        // Reading to the end before WaitForExit keeps the child from blocking on a
                        // full output pipe while this thread waits for it.
                        outputs(proc.StandardOutput.ReadToEnd());
                    }

                    proc.WaitForExit();
                }
            }
            catch (Exception ex)
            {
                Message?.Invoke(ex.Message);
            }
        }

        /// <summary>
        /// Lists every USBSTOR device with devcon, removes each disk or floppy instance, and
        /// reports through removedOnRebootExist whether a Remove printed "Removed on reboot".
        /// </summary>
        public static void RemoveAllUsbStorage(string devconPath, out bool removedOnRebootExist)
        {
            Message?.Invoke("---------------------------");

            var outputs = "";
            // The findall listing is captured whole; if the tool fails to start, outputs stays
            // empty, no matches are found and nothing is removed.
            ExecuteDevCon(devconPath, "findall *usbstor\\*", o =>
            {
                outputs = o;
                Message?.Invoke(o.Trim());
            });

            // Each capture runs lazily from USBSTOR\DISK& or USBSTOR\SFLOPPY& up to the first
            // colon. A listing line such as USBSTOR\DISK&VEN_X&PROD_Y\ABC&0 : Name therefore
            // yields the instance ID with a trailing space, which the Trim below removes.
            // Instances of other USBSTOR classes are not captured.
            var matches = Regex.Matches(outputs, @"(USBSTOR\\(DISK|SFLOPPY)&.*?):",
                RegexOptions.IgnoreCase | RegexOptions.Singleline);
            var removeOutputs = "";
            foreach (Match m in matches)
            {
                // The leading @ makes devcon treat the argument as a single device instance ID
                // rather than as a hardware ID pattern.
                ExecuteDevCon(devconPath, $"Remove \"@{m.Groups[1].Value.Trim()}\"", o =>
                {
                    // The outputs of each Remove call that runs are concatenated, so one instance
                    // that needs a reboot is enough to set the flag.
                    removeOutputs += o;
                    Message?.Invoke(o.Trim());
                });
            }

            // devcon prints "Removed on reboot" in the output of Remove, not in the findall listing.
            removedOnRebootExist = Regex.IsMatch(removeOutputs, "Removed on reboot",
                RegexOptions.IgnoreCase | RegexOptions.Singleline);

            Message?.Invoke("---------------------------");
        }

        /// <summary>
        /// Clears the AllowDeviceIDs subkey under HKLM and writes the given hardware IDs back as
        /// numbered string values, appending fixed companion IDs for disk and floppy entries.
        /// Unlike EnableWhitelistUsbDevice, it touches only the ID list, not the switch values, the
        /// class list or the denial text.
        /// </summary>
        private static void RewriteAllowDeviceIDs(IEnumerable<string> usbHardwareIds)
        {
            try
            {
                using (var restrictionsKey = Registry.LocalMachine.CreateSubKey(RESTRICTIONS_REG_PATH))
                {
                    // With false as the second argument, a missing subkey is not an error, so a
                    // first run works; CreateSubKey opens or creates Restrictions beforehand.
                    restrictionsKey.DeleteSubKeyTree("AllowDeviceIDs", false);
                }
            }
            catch (Exception ex)
            {
                Message?.Invoke(ex.Message);
            }
            
            // The caller's IDs keep their order at the front of the list, and the companion IDs
            // are appended after them; a duplicate ID is written twice, under two numbers.
            var list = new List<string>(usbHardwareIds);


            // Any ID that starts with USBSTOR\DISK followed by at least one character, compared
            // case-insensitively, adds these four extra IDs once, however many disk IDs are
            // present.
            if (usbHardwareIds.Any(i => Regex.IsMatch(i, @"^USBSTOR\\DISK.+",
                RegexOptions.IgnoreCase | RegexOptions.Singleline)))
            {
                list.Add(@"USB\Class_08&SubClass_06&Prot_50");
                list.Add(@"STORAGE\Volume");
                list.Add(@"wpdbusenum\fs");
                list.Add(@"UMB\UMBUS");
            }

            // In the same way, one or more USBSTOR\SFLOPPY IDs add this single extra ID.
            if (usbHardwareIds.Any(i => Regex.IsMatch(i, @"^USBSTOR\\SFLOPPY.+",
                RegexOptions.IgnoreCase | RegexOptions.Singleline)))
            {
                list.Add(@"USB\Class_08&SubClass_04&Prot_00");
            }

            // Each ID is paired with its zero-based position, so value names become 1, 2, 3 and so
            // on; with one disk ID, the list holds five entries named 1 to 5.
            var pairs = list.Select((v, i) => new {Index = i, Value = v});
            foreach (var pair in pairs)
            {
                try
                {
                    // The key is reopened for each value inside its own try, so one failed write
                    // is reported and the remaining values are still attempted.
                    using (var allowDeviceIdsKey = Registry.LocalMachine.CreateSubKey(RESTRICTIONS_REG_PATH + @"\AllowDeviceIDs"))
                    {
                        allowDeviceIdsKey.SetValue((pair.Index + 1).ToString(), pair.Value);
                    }
                }
                catch (Exception ex)
                {
                    Message?.Invoke(ex.Message);
                }
            }
        }

        /// <summary>
        /// Turns on the device installation allow-list under rootReg. It sets the policy switches,
        /// writes a fixed class GUID as the only allowed class, rewrites the numbered allowed
        /// hardware IDs from scratch and stores the text for the denial notice. The ID list is
        /// built the same way as in RewriteAllowDeviceIDs. DisableWhitelistUsbDevice removes
        /// exactly the values and subkeys written here.
        /// </summary>
        public static void EnableWhitelistUsbDevice(IEnumerable<string> usbHardwareIds, RegistryKey rootReg)
        {
            var list = new List<string>(usbHardwareIds);

            if (usbHardwareIds.Any(i => Regex.IsMatch(i, @"^USBSTOR\\DISK.+",
                RegexOptions.IgnoreCase | RegexOptions.Singleline)))
            {
                list.Add(@"USB\Class_08&SubClass_06&Prot_50");
                list.Add(@"STORAGE\Volume");
                list.Add(@"wpdbusenum\fs");
                list.Add(@"UMB\UMBUS");
            }

            if (usbHardwareIds.Any(i => Regex.IsMatch(i, @"^USBSTOR\\SFLOPPY.+",
                RegexOptions.IgnoreCase | RegexOptions.Singleline)))
            {
                list.Add(@"USB\Class_08&SubClass_04&Prot_00");
            }

            try
            {
                using (var restrictionsKey = rootReg.CreateSubKey(RESTRICTIONS_REG_PATH))
                {
                    // These four DWORD values are the policy switches: the allow-list and
                    // deny-unspecified switches are written as 1 and the administrator override as
                    // 0, and all of them are set before any list is written.
                    restrictionsKey.SetValue("AllowAdminInstall", 0, RegistryValueKind.DWord);
                    restrictionsKey.SetValue("AllowDeviceClasses", 1, RegistryValueKind.DWord);
                    restrictionsKey.SetValue("AllowDeviceIDs", 1, RegistryValueKind.DWord);
                    restrictionsKey.SetValue("DenyUnspecified", 1, RegistryValueKind.DWord);
                    // Deleting the old ID subkey before recreating it clears stale numbered
                    // entries. Without this step, an earlier list of six IDs followed by a new
                    // list of two would keep entries 3 to 6.
                    restrictionsKey.DeleteSubKeyTree("AllowDeviceIDs", false);
                }

                using (var allowDeviceClasses = rootReg.CreateSubKey(ALLOW_DEVICE_CLASSES_REG_PATH))
                {
                    allowDeviceClasses.SetValue("1", "{eec5ad98-8080-425f-922a-dabf3de3f69a}");
                }

                using (var allowDeviceIds = rootReg.CreateSubKey(ALLOW_DEVICE_IDS_REG_PATH))
                {
                    // Value names are the one-based positions, so IDs earlier in the list get
                    // lower numbers.
                    var pairs = list.Select((v, i) => new {Index = i, Value = v});
                    foreach (var pair in pairs)
                    {
                        allowDeviceIds.SetValue((pair.Index + 1).ToString(), pair.Value);
                    }
                }

                using (var deniedPolicy = rootReg.CreateSubKey(DENIED_POLICY_REG_PATH))
                {
                    deniedPolicy.SetValue("DetailText", "PasoLogのポリシーによりインストールできません。");
                    deniedPolicy.SetValue("SimpleText", "警告");
                }
            }
            catch (Exception ex)
            {
                Message?.Invoke(ex.Message);
            }
        }

        /// <summary>
        /// Undoes EnableWhitelistUsbDevice by deleting its four switch values and its three subkeys
        /// under rootReg. The Restrictions key itself remains, and CreateSubKey creates it empty if
        /// it was not there.
        /// </summary>
        public static void DisableWhitelistUsbDevice(RegistryKey rootReg)
        {
            try
            {
                using (var restrictionsKey = rootReg.CreateSubKey(RESTRICTIONS_REG_PATH))
                {
                    // With false as the second argument, a value or subkey that is already gone is
                    // skipped rather than throwing, so a second call changes nothing further.
                    restrictionsKey.DeleteValue("AllowAdminInstall", false);
                    restrictionsKey.DeleteValue("AllowDeviceClasses", false);
                    restrictionsKey.DeleteValue("AllowDeviceIDs", false);
                    restrictionsKey.DeleteValue("DenyUnspecified", false);
                    restrictionsKey.DeleteSubKeyTree("AllowDeviceClasses", false);
                    restrictionsKey.DeleteSubKeyTree("AllowDeviceIDs", false);
                    restrictionsKey.DeleteSubKeyTree("DeniedPolicy", false);
                }
            }
            catch (Exception ex)
            {
                Message?.Invoke(ex.Message);
            }
        }

        // ドライブレターから記憶媒体の識別情報を取得
        public static bool GetStorageDeviceDescriptor(int driveLetter,
            out Win32NativeApi.STORAGE_DEVICE_DESCRIPTOR descriptor)
        {
            // Opens the volume as \\.\X: for the given character code, for example 69 gives
            // \\.\E:, with zero desired access, which allows a device query without reading or
            // writing the volume. It then fills descriptor through CallDeviceIoControl and returns
            // false when either the open or the query fails.
            descriptor = new Win32NativeApi.STORAGE_DEVICE_DESCRIPTOR();
            
            // 記憶装置のハンドル取得
            var hDrive = Win32NativeApi.CreateFile(
                $"\\\\.\\{((char) driveLetter).ToString()}:",
                0,
                Win32NativeApi.FILE_SHARE_READ | Win32NativeApi.FILE_SHARE_WRITE,
                IntPtr.Zero,
                Win32NativeApi.OPEN_EXISTING,
                0,
                IntPtr.Zero);

            if (hDrive.ToInt32() == Win32NativeApi.INVALID_HANDLE_VALUE)
            {
                return false;
            }

            // The handle is closed on both the failure path and the success path, so none outlives
            // the call.
            if (!CallDeviceIoControl(hDrive, out descriptor))
            {
                Win32NativeApi.CloseHandle(hDrive);
                return false;
            }

            Win32NativeApi.CloseHandle(hDrive);
            return true;
        }

        /// <summary>
        /// Returns the index of the first zero byte in rawData at or after offset, scanning no
        /// further than BUF_SIZE; -1 means no terminator was found, which the string readers treat
        /// as failure.
        /// </summary>
        public static int GetNullPos(int offset, byte[] rawData)
        {
            // '\0' の位置
            var nullPos = -1;

            // An offset at or beyond BUF_SIZE skips the loop entirely and yields -1.
            for (var i = offset; i < BUF_SIZE; ++i)
            {
                if (rawData[i] == '\0')
                {
                    nullPos = i;
                    break;
                }
            }

            return nullPos;
        }

        /// <summary>
        /// The driver's vendorIdOffset counts from the start of the whole descriptor, so the header
        /// length, which is the marshaled size minus BUF_SIZE, is subtracted to index into
        /// rawDeviceProperties. If the header were 40 bytes, an offset of 48 would become index 8.
        /// An offset of 0, which the descriptor uses for an absent string, becomes negative, and
        /// the method returns false.
        /// </summary>
        public static bool GetVendorId(Win32NativeApi.STORAGE_DEVICE_DESCRIPTOR descriptor, out string vendorId)
        {
            vendorId = "";
            
            // 不要なバッファサイズ
            var extraBufSize = Marshal.SizeOf(typeof(Win32NativeApi.STORAGE_DEVICE_DESCRIPTOR)) - BUF_SIZE;

            // ベンダーID取得
            var vendorOffset = (int) descriptor.vendorIdOffset - extraBufSize;
            if (vendorOffset < 0)
            {
                return false;
            }

            var nullPos = GetNullPos(vendorOffset, descriptor.rawDeviceProperties);
            if (nullPos < 0)
            {
                return false;
            }

            // The bytes from the offset up to the terminator are decoded as ASCII and trimmed,
            // because these fields are commonly padded with spaces.
            vendorId = System.Text.Encoding.ASCII.GetString(
                descriptor.rawDeviceProperties,
                vendorOffset,
                nullPos - vendorOffset).Trim();

            // A field that is present but blank after trimming becomes the literal text empty, so
            // callers still get true and a non-empty name.
            if (string.IsNullOrEmpty(vendorId))
            {
                vendorId = "empty";
            }

            return true;
        }

        /// <summary>
        /// Uses the same offset translation and terminator search as GetVendorId, applied to
        /// productIdOffset; a blank product string is likewise reported as empty.
        /// </summary>
        public static bool GetProductId(Win32NativeApi.STORAGE_DEVICE_DESCRIPTOR descriptor, out string productId)
        {
            productId = "";
            
            // 不要なバッファサイズ
            var extraBufSize = Marshal.SizeOf(typeof(Win32NativeApi.STORAGE_DEVICE_DESCRIPTOR)) - BUF_SIZE;

            // 製品ID取得
            var productOffset = (int) descriptor.productIdOffset - extraBufSize;
            if (productOffset < 0)
            {
                return false;
            }

            var nullPos = GetNullPos(productOffset, descriptor.rawDeviceProperties);
            if (nullPos < 0)
            {
                return false;
            }

            productId = System.Text.Encoding.ASCII.GetString(
                descriptor.rawDeviceProperties,
                productOffset,
                nullPos - productOffset).Trim();

            if (string.IsNullOrEmpty(productId))
            {
                productId = "empty";
            }

            return true;
        }

        /// <summary>
        /// Reads the serial the same way as GetVendorId but with a length rule, and it never
        /// substitutes the word empty.
        /// </summary>
        public static bool GetSerialNumber(Win32NativeApi.STORAGE_DEVICE_DESCRIPTOR descriptor, out string serialNumber)
        {
            serialNumber = "";
            
            // 不要なバッファサイズ
            var extraBufSize = Marshal.SizeOf(typeof(Win32NativeApi.STORAGE_DEVICE_DESCRIPTOR)) - BUF_SIZE;

            // シリアル取得
            var serialOffset = (int) descriptor.serialNumberOffset - extraBufSize;
            if (serialOffset < 0)
            {
                return false;
            }

            var nullPos = GetNullPos(serialOffset, descriptor.rawDeviceProperties);
            if (nullPos < 0)
            {
                return false;
            }

            // A length of 0 or 1 byte is rejected, so a lone character such as a single space does
            // not count as a serial. Two or more bytes are decoded and trimmed, which can still
            // leave an empty string with a true result.
            if (nullPos - serialOffset <= 1)
            {
                return false;
            }

            serialNumber = System.Text.Encoding.ASCII.GetString(
                    descriptor.rawDeviceProperties,
                    serialOffset,
                    nullPos - serialOffset)
                .Trim();

            return true;
        }

        // ドライブレターからPNPDeviceIDの取得
        public static string FindPath(int driveLetter)
        {
            // Returns the PNPDeviceID of the first Win32_DiskDrive whose first lettered logical
            // disk matches driveLetter. It returns an empty string when nothing matches or when
            // WMI throws, because the catch discards the exception.
            var pnpDeviceId = "";
            try
            {
                var diskDrives = new ManagementObjectSearcher("select * from Win32_DiskDrive").Get();
                foreach (ManagementObject diskDrive in diskDrives)
                {
                    if (GetDriveLetter(diskDrive, out int tmp))
                    {
                        // ドライブレター候補はリストのドライブレターと比較
                        if (driveLetter == tmp)
                        {
                            // A disk with several volumes matches only its first lettered volume,
                            // because GetDriveLetter(ManagementObject) reports just that one.
                            pnpDeviceId = diskDrive["PNPDeviceID"].ToString();
                            break;
                        }
                        
                    }
                }
            }
            catch (Exception)
            {
            }

            return pnpDeviceId;
        }

        // ドライブレターからシリアルの取得
        public static bool GetSerialNumber(int driveLetter, out string serialNumber)
        {
            // Finds the disk for the letter through GetDiskDrive and takes the serial from its
            // PNPDeviceID rather than from the storage descriptor.
            serialNumber = "";
            
            if (!GetDiskDrive(driveLetter, out ManagementObject diskDrive))
            {
                return false;
            }

            if (diskDrive.GetPropertyValue("PNPDeviceID") == null)
            {
                return false;
            }

            // The pattern skips to the second backslash and keeps the run of letters and digits
            // after it, so USBSTOR\DISK&VEN_X\ABC123&0 gives ABC123; the run stops at the first
            // other character, here the ampersand.
            var match = Regex.Match(diskDrive.GetPropertyValue("PNPDeviceID").ToString(),
                @".*?\\.*?\\([0-9A-Za-z]+)");
            if (!match.Success)
            {
                return false;
            }

            serialNumber = match.Groups[1].Value;
            return true;
        }

        /// <summary>
        /// Lazily yields one entry per drive whose descriptor reports bus type 7, the USB value
        /// named in BusTypeIsUsb, and whose vendor and product strings could be read. Drives are
        /// opened only as the sequence is enumerated, and a drive that fails any step is skipped
        /// without a message.
        /// </summary>
        public static IEnumerable<UsbDeviceInfo> GetAllUsbDeviceInfos()
        {
            foreach (var driveInfo in DriveInfo.GetDrives())
            {
                // Name[0] is the letter character, such as E from E:\, and converts to the int
                // code the lookup expects. busType is tested only after the lookup succeeded,
                // because of the short-circuit or.
                if (!GetStorageDeviceDescriptor(driveInfo.Name[0], out Win32NativeApi.STORAGE_DEVICE_DESCRIPTOR descriptor)
                    || descriptor.busType != 0x7)
                {
                    continue;
                }

                if (!GetVendorId(descriptor, out string vendorName))
                {
                    continue;
                }

                if (!GetProductId(descriptor, out string productName))
                {
                    continue;
                }

                yield return new UsbDeviceInfo
                {
                    DriveName = driveInfo.Name,
                    VendorName = vendorName,
                    ProductName = productName,
                    SerialNumber = ""
                };
            }
        }

        /// <summary>
        /// True when the ID contains all three strings, compared case-insensitively. An empty
        /// string is contained in any ID, so an empty serial matches on vendor and product alone.
        /// </summary>
        public static bool PNPDeviceIDExist(string pnpDeviceId, string vendorId, string productId, string serialNumber)
        {
            if (pnpDeviceId.ToLower().Contains(vendorId.ToLower()) &&
                pnpDeviceId.ToLower().Contains(productId.ToLower()) &&
                pnpDeviceId.ToLower().Contains(serialNumber.ToLower()))
            {
                return true;
            }

            return false;
        }

        // ドライブレターの取得
        public static bool GetDriveLetter(ManagementObject diskDrive, out int driveLetter)
        {
            // Walks the disk's partitions, then each partition's logical disks, and returns the
            // first Name of at least two characters as the code of its first character, so E:
            // gives 69. The inner break leaves only the logical-disk loop, so the result check
            // after it is needed to stop the partition loop as well. A disk with no lettered
            // volume leaves -1 and false.
            driveLetter = -1;
            var result = false;
            // パーティション
            try
            {
                foreach (ManagementObject b in diskDrive.GetRelated("Win32_DiskPartition"))
                {
                    // ドライブレター
                    foreach (ManagementObject l in b.GetRelated("Win32_LogicalDisk"))
                    {
                        var name = l["Name"].ToString();
                        if (name.Length >= 2)
                        {
                            driveLetter = name[0];
                            result = true;
                            break;
                        }
                    }
                    if (result)
                    {
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Message?.Invoke("GetDriveLetter error: " + ex.ToString());
            }

            return result;
        }

        // vendorId/productId/serialNumberからドライブレターを取得
        public static bool GetDriveLetter(string vendorId, string productId, string serialNumber, out int driveLetter)
        {
            // Picks the first Win32_DiskDrive whose PNPDeviceID contains the vendor, product and
            // serial strings and that has a lettered volume; a matching disk without a letter is
            // passed over and the search continues. Any exception ends the scan, and the silent
            // catch leaves the result false.
            driveLetter = -1;
            var result = false;
            try
            {
                var diskDrives = new ManagementObjectSearcher("select * from Win32_DiskDrive").Get();
                foreach (ManagementObject diskDrive in diskDrives)
                {
                    if (!PNPDeviceIDExist(diskDrive["PNPDeviceID"].ToString(), vendorId, productId, serialNumber))
                    {
                        continue;
                    }

                    if (GetDriveLetter(diskDrive, out driveLetter))
                    {
                        result = true;
                        break;
                    }
                }
            }
            catch (Exception)
            {
            }

            return result;
        }

        /// <summary>
        /// Maps a letter to the n in \\.\PHYSICALDRIVEn by finding the disk whose first lettered
        /// volume matches and parsing its DeviceID. A matching disk with an unparsable DeviceID
        /// does not end the search, and exceptions are swallowed with false.
        /// </summary>
        public static bool GetPhysicalDriveIndex(int driveLetter, out int physicalDriveIndex)
        {
            physicalDriveIndex = -1;
            var result = false;
            try
            {
                var diskDrives = new ManagementObjectSearcher("select * from Win32_DiskDrive").Get();
                foreach (ManagementObject diskDrive in diskDrives)
                {
                    // ドライブレター候補の算出
                    if (!GetDriveLetter(diskDrive, out int driveLetterCandidate))
                    {
                        continue;
                    }

                    // ドライブレター候補はリストのドライブレターと比較
                    if (driveLetter != driveLetterCandidate)
                    {
                        continue;
                    }

                    // 物理ドライブのインデックスが取得出来れば上出来
                    if (GetPhysicalDriveIndex(diskDrive, out physicalDriveIndex))
                    {
                        result = true;
                        break;
                    }
                }
            }
            catch (Exception)
            {
            }

            return result;
        }

        /// <summary>
        /// Parses the number at the end of a DeviceID such as \\.\PHYSICALDRIVE2, which gives 2. A
        /// null DeviceID, a failed match or a digit run too large for int each return false.
        /// </summary>
        public static bool GetPhysicalDriveIndex(ManagementObject diskDrive, out int physicalDriveIndex)
        {
            physicalDriveIndex = -1;
            if (diskDrive["DeviceID"] == null)
            {
                return false;
            }

            // 物理ドライブのインデックスは「DeviceID」の値から算出する
            var match = Regex.Match(diskDrive["DeviceID"].ToString(),
                @"\\\\.\\PHYSICALDRIVE([0-9]+)", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (!match.Success)
            {
                return false;
            }

            if (!int.TryParse(match.Groups[1].Value, out physicalDriveIndex))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// コマンドプロンプトの起動
        /// </summary>
        public static void StartCommandPrompt(string arguments)
        {
            // Runs the command processor named by the ComSpec variable, hidden, with the given
            // arguments. It waits at most 5000 ms and then returns whether or not the command has
            // finished.
            try
            {
                using (var process = new Process
                {
                    StartInfo = {
                        FileName = Environment.GetEnvironmentVariable("ComSpec"),
                        UseShellExecute = false,
                        RedirectStandardOutput = true,
                        RedirectStandardInput = false,
                        CreateNoWindow = true,
                        Arguments = arguments
                    }
                })
                {
                    process.Start();
                    // The output is read in the background so that a full pipe cannot block the child.
                    process.BeginOutputReadLine();
                    // Because the wait is capped, a command that runs longer than five seconds
                    // keeps running after this method returns. Its output is read in the
                    // background and discarded, since no handler is attached.
                    process.WaitForExit(5000);
                }
            }
            catch (Exception ex)
            {
                Message?.Invoke("StartCommandPrompt error: " + ex.ToString());
            }
        }
        
        /// <summary>
        /// ドライブレターからハンドルを使用してIOControlを呼びデバイスIDを取得する
        /// </summary>
        public static bool CallDeviceIoControl(IntPtr hDrive,
            out Win32NativeApi.STORAGE_DEVICE_DESCRIPTOR descriptor)
        {
            // Sends a storage property query, with the property and query type selected by the two
            // zero constants below, and lets the marshaler copy the reply into descriptor. The
            // query is copied into unmanaged memory because the call takes its input as a raw
            // pointer, and that memory is freed once the call returns. The output size passed is
            // the full marshaled struct size.
            descriptor = new Win32NativeApi.STORAGE_DEVICE_DESCRIPTOR();

            var buf = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(Win32NativeApi.STORAGE_PROPERTY_QUERY)));
            if (buf == IntPtr.Zero)
            {
                return false;
            }

            const uint propertyId = 0; // https://docs.microsoft.com/ja-jp/windows/desktop/api/winioctl/ne-winioctl-_storage_property_id StorageDeviceProperty
            const uint queryType = 0; // https://docs.microsoft.com/ja-jp/windows/desktop/api/winioctl/ne-winioctl-_storage_query_type PropertyStandardQuery
            var query = new Win32NativeApi.STORAGE_PROPERTY_QUERY
            {
                propertyId = propertyId,
                queryType = queryType,
                additionalParameters = new byte[1]
            };

            // The false argument fits here because buf was just allocated and holds no earlier
            // structure whose owned memory would need releasing.
            Marshal.StructureToPtr(query, buf, false);

            uint ret = 0;
            var ioControlCode = Win32NativeApi.CTL_CODE(
                Win32NativeApi.IOCTL_STORAGE_BASE,
                0x0500,
                Win32NativeApi.METHOD_BUFFERED,
                Win32NativeApi.FILE_ANY_ACCESS);

            var flag = Win32NativeApi.DeviceIoControl(hDrive,
                ioControlCode,
                buf,
                (uint) Marshal.SizeOf(typeof(Win32NativeApi.STORAGE_PROPERTY_QUERY)),
                out descriptor,
                (uint) Marshal.SizeOf(typeof(Win32NativeApi.STORAGE_DEVICE_DESCRIPTOR)),
                out ret,
                IntPtr.Zero);

            Marshal.FreeHGlobal(buf);
            return flag;
        }

        /// <summary>
        /// ドライブレターからハンドルを取得して接続媒体がUSBか判定する。
        /// MSDEのeMMCはDriveType.FixedのためGetDriveTypeでは取得できないので、DeviceIoControlを使用して判定する。
        /// </summary>
        public static bool BusTypeIsUsb(int driveLetter)
        {
            // 記憶装置のハンドル取得
            var hDrive = Win32NativeApi.CreateFile(
                $"\\\\.\\{((char) driveLetter).ToString()}:",
                0,
                Win32NativeApi.FILE_SHARE_READ | Win32NativeApi.FILE_SHARE_WRITE,
                IntPtr.Zero,
                Win32NativeApi.OPEN_EXISTING,
                0,
                IntPtr.Zero);

            // Opens the volume the same way as GetStorageDeviceDescriptor and returns true only
            // when the descriptor query succeeds and busType equals 7. An open failure also sends
            // the last Win32 error code to Message.
            if (hDrive.ToInt32() == Win32NativeApi.INVALID_HANDLE_VALUE)
            {
                Message?.Invoke($"BusTypeIsUsb() ErrorCode:{Marshal.GetLastWin32Error()}");
                return false;
            }

            // DeviceIoControlからdescriptor構造体を取得
            if (!CallDeviceIoControl(hDrive, out Win32NativeApi.STORAGE_DEVICE_DESCRIPTOR descriptor))
            {
                Win32NativeApi.CloseHandle(hDrive);
                return false;
            }

            Win32NativeApi.CloseHandle(hDrive);
            
            //descriptor.busTypeにセットしてあるのは以下の値
            //USB = 7;//USBの値
            if (descriptor.busType != 7)
            {
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// ドライブレターからディスクドライブの情報を取得する
        /// </summary>
        public static bool GetDiskDrive(int driveLetter, out ManagementObject diskDrive)
        {
            // Returns the first Win32_DiskDrive whose first lettered volume has the given letter
            // code. When nothing matches, diskDrive stays null and the result is false; a WMI
            // exception is sent to Message and also gives false.
            var result = false;
            diskDrive = null;
            try
            {
                var diskDrives = new ManagementObjectSearcher("select * from Win32_DiskDrive").Get();
                foreach (ManagementObject physDisk in diskDrives)
                {
                    // ドライブレター候補算出
                    if (!GetDriveLetter(physDisk, out var phyDriveLetter))
                    {
                        continue;
                    }

                    // ドライブレター比較
                    if (driveLetter != phyDriveLetter)
                    {
                        continue;
                    }

                    diskDrive = physDisk;
                    result = true;
                    break;
                }
            }
            catch (Exception ex)
            {
                Message?.Invoke("GetDiskDrive error: " + ex.ToString());
            }

            return result;
        }

        /// <summary>
        /// The sd test matches anywhere inside the text, in any letter case, so a model such as USB
        /// SD Reader qualifies. A drive that GetDiskDrive cannot find returns false.
        /// </summary>
        public static bool IsSdDrive(int driveLetter)
        {
            var result = false;

            // Caption や Model の値に sd の文字が含まれていたら、SDCardと判定する
            if (GetDiskDrive(driveLetter, out ManagementObject diskDrive))
            {
                string caption = (string)diskDrive["Caption"];
                string model = (string)diskDrive["Model"];

                if ((!string.IsNullOrEmpty(caption) && caption.IndexOf("sd", StringComparison.OrdinalIgnoreCase) >= 0) ||
                    (!string.IsNullOrEmpty(model) && model.IndexOf("sd", StringComparison.OrdinalIgnoreCase) >= 0))
                {
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// USBドライブ 読み取り専用関連
        /// </summary>
        public static bool EnableUsbDriveReadOnly(int driveLetter, bool enable)
        {
            // ドライブ番号が存在しなければ何もしない
            if (driveLetter < 0)
            {
                // -1 is the code that the letter lookups in this class leave on failure, so such a
                // result stops here.
                return false;
            }

            // USBドライブかどうか判定する。
            // MSDEのeMMCはDriveType.FixedのためGetDriveTypeでは取得できないので、DeviceIoControlを使用して判定する。
            var driveInfo = new DriveInfo(((char) driveLetter).ToString());
            // Removable drives pass at once; fixed drives pass only when their bus type is USB;
            // every other drive type is refused.
            if (driveInfo.DriveType != DriveType.Removable)
            {
                if (driveInfo.DriveType != DriveType.Fixed ||
                    !BusTypeIsUsb(driveInfo.Name[0]))
                {
                    return false;
                }
            }
            
            // システムドライブなら何もしない
            if (driveInfo.Name.StartsWith(Environment.GetEnvironmentVariable("SystemDrive"),
                StringComparison.OrdinalIgnoreCase))
            {
                // The drive root, such as C:\, is compared with SystemDrive, such as C:, as a
                // case-insensitive prefix.
                return false;
            }

            // clean した後、属性を変更しようとすると同じデバイスが続けて挿し込まれ、新しい物理ドライブIndexを取得できてしまうので処理しない。
            if (!GetPhysicalDriveIndex(driveLetter, out int physicalDriveIndex))
            {
                return false;
            }

            try
            {
                // diskpart is driven through redirected standard input with three commands: select
                // the physical disk by index, set or clear its readonly attribute according to
                // enable, then exit. For index 2 and enable true, the lines are select disk 2,
                // attributes disk set readonly, exit.
                var process = new Process
                {
                    StartInfo = {
                        FileName = "diskpart.exe",
                        UseShellExecute = false,
                        RedirectStandardOutput = true,
                        RedirectStandardInput = true,
                        CreateNoWindow = true
                    }
                };
                process.Start();
                process.StandardInput.WriteLine($"select disk {physicalDriveIndex}");
                process.StandardInput.WriteLine($"attributes disk {(enable ? "set" : "clear")} readonly");
                process.StandardInput.WriteLine("exit");
                // All output is drained before WaitForExit so diskpart cannot block on a full
                // pipe; the output text itself is not examined.
                process.StandardOutput.ReadToEnd();
                process.WaitForExit();
            }
            catch (Exception ex)
            {
                Message?.Invoke("EnableUsbDriveReadOnly error: " + ex.ToString());
                return false;
            }

            // Returns true once diskpart was started and given the commands.
            return true;
        }
        
        /// <summary>
        /// IOControlで取得したデバイスIDからベンダーIDと製品IDを取得する
        /// </summary>
        public static bool GetDeviceInfo(IntPtr hDrive, out string vendorId, out string productId)
        {
            // Runs the descriptor query on an already open handle. True only means the query
            // succeeded: the results of GetVendorId and GetProductId are not checked, so either
            // string can be empty when its offset is absent or unterminated.
            vendorId = "";
            productId = "";
            
            if (!CallDeviceIoControl(hDrive, out Win32NativeApi.STORAGE_DEVICE_DESCRIPTOR descriptor))
            {
                return false;
            }

            GetVendorId(descriptor, out vendorId);
            GetProductId(descriptor, out productId);
            return true;
        }
        
        // ドライブレターからベンダーIDと製品IDを取得する
        public static bool GetDeviceInfo(int driveLetter, out string vendorId, out string productId)
        {
            // Opens the volume for the letter code, delegates to the handle overload and closes
            // the handle on both the failure and the success paths, so the caller never sees the
            // handle.
            vendorId = "";
            productId = "";
            
            var hDrive = Win32NativeApi.CreateFile(
                $"\\\\.\\{((char) driveLetter).ToString()}:",
                0,
                Win32NativeApi.FILE_SHARE_READ | Win32NativeApi.FILE_SHARE_WRITE,
                IntPtr.Zero,
                Win32NativeApi.OPEN_EXISTING,
                0,
                IntPtr.Zero);

            if (hDrive == new IntPtr(Win32NativeApi.INVALID_HANDLE_VALUE))
            {
                Message?.Invoke($"GetDeviceInfo() errorCode:{Marshal.GetLastWin32Error()}");
                return false;
            }

            if (!GetDeviceInfo(hDrive, out vendorId, out productId))
            {
                Win32NativeApi.CloseHandle(hDrive);
                Message?.Invoke("GetDeviceInfo() GetDeviceInfo() failed");
                return false;
            }
            
            Win32NativeApi.CloseHandle(hDrive);
            return true;
        }

        /// <summary>
        /// Adds a description and a serial to the vendor and product lookup. The WMI step runs only
        /// after the descriptor step succeeded, and its outcome does not affect the result: a drive
        /// missing from Win32_DiskDrive still returns true with an empty caption, a size of 0 and
        /// an empty serial.
        /// </summary>
        public static bool GetDeviceInfo(int driveLetter, out string vendorId, out string productId,
            out string description, out string serialNumber)
        {
            description = "";
            serialNumber = "";
            
            // ベンダーIDと製品IDの取得
            if (!GetDeviceInfo(driveLetter, out vendorId, out productId))
            {
                return false;
            }

            // デバイス説明文の取得とシリアル番号の取得
            GetCaptionAndVolumeSizeAndSerialNumber(driveLetter, out string caption, out long volumeSize, out serialNumber);

            description = $"{Utility.SizeToText(volumeSize)} {caption}"; // 16.00 GB USB Flash Drive
            return true;
        }
        
        /// <summary>
        /// ドライブレターからキャプションとボリュームサイズを取得する
        /// </summary>
        public static void GetCaptionAndVolumeSizeAndSerialNumber(int driveLetter, out string caption, out long volumeSize, out string serialNumber)
        {
            // Looks the disk up through GetDiskDrive and copies Caption, Size in bytes and the
            // serial parsed from PNPDeviceID. Each output keeps its empty or zero default when the
            // disk or that property is absent, and a Size that does not parse also ends as 0,
            // because TryParse writes 0 on failure.
            caption = "";
            volumeSize = 0;
            serialNumber = "";

            // ドライブレターからディスクドライブの情報を取得する
            if (GetDiskDrive(driveLetter, out ManagementObject diskDrive))
            {
                if (diskDrive.GetPropertyValue("Caption") != null)
                {
                    caption = diskDrive.GetPropertyValue("Caption").ToString();
                }

                if (diskDrive.GetPropertyValue("Size") != null)
                {
                    long.TryParse(diskDrive.GetPropertyValue("Size").ToString(), out volumeSize);
                }

                if (diskDrive.GetPropertyValue("PNPDeviceID") != null)
                {
                    var match = Regex.Match(diskDrive.GetPropertyValue("PNPDeviceID").ToString(),
                        @".*?\\.*?\\([0-9A-Za-z]+)");
                    // When the pattern does not match, the unmatched group's Value is an empty
                    // string, so serialNumber ends up empty rather than null.
                    serialNumber = match.Groups[1].Value;
                }
            }
        }

        /// <summary>
        /// Reads the same fields as the letter overload, but from each Win32_DiskDrive with
        /// InterfaceType USB. Each disk overwrites the outputs in turn, so the remaining values
        /// come from the last disk enumerated. A null Caption or PNPDeviceID on that last disk
        /// keeps the value from an earlier disk.
        /// </summary>
        public static void GetCaptionAndVolumeSizeAndSerialNumber(out string caption, out long volumeSize, out string serialNumber)
        {
            caption = "";
            volumeSize = 0;
            serialNumber = "";
            
            try
            {
                using (var searcher = new ManagementObjectSearcher("root\\CIMV2",
                    @"SELECT * FROM Win32_DiskDrive where InterfaceType='USB'"))
                {
                    foreach (ManagementObject item in searcher.Get())
                    {
                        if (item.GetPropertyValue("Caption") != null)
                        {
                            caption = item.GetPropertyValue("Caption").ToString();
                        }

                        if (item.GetPropertyValue("Size") != null)
                        {
                            long.TryParse(item.GetPropertyValue("Size").ToString(), out volumeSize);
                        }
                        
                        if (item.GetPropertyValue("PNPDeviceID") != null)
                        {
                            var match = Regex.Match(item.GetPropertyValue("PNPDeviceID").ToString(),
                                @".*?\\.*?\\([0-9A-Za-z]+)");
                            serialNumber = match.Groups[1].Value;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Message?.Invoke("GetCaptionAndVolumeSizeAndSerialNumber error: " + ex.ToString());
            }
        }

        /// <summary>
        /// Returns the drive letter code for the lowest set bit of a drive bit mask, where bit 0
        /// stands for A. For mask 0x14, which has bits 2 and 4 set, two shifts reach a set bit, and
        /// the result is 0x41 + 2 = 67, the code for C.
        /// </summary>
        public static int GetDriveLetter(uint mask)
        {
            var i = 0;
            while (true)
            {
                if ((mask & 0x01) == 0x01)
                    break;
                mask = mask >> 1;
                i++;
            }

            return 0x41 + i;
        }
        
        /// <summary>
        /// Returns a code for each set bit among all 32 bits, lowest first: mask 0x14 gives 67 and
        /// 69, that is C and E, and mask 0 gives an empty list.
        /// </summary>
        public static List<int> GetDriveLetters(uint mask)
        {
            var driveLetters = new List<int>();
            for (var i = 0; i < 32; i++)
            {
                if ((mask & 0x01) == 0x01)
                {
                    driveLetters.Add(0x41 + i);
                }

                mask = mask >> 1;
            }

            return driveLetters;
        }
    }
}
