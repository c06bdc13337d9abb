/*
 * Sequential structs with the Unicode charset and fixed marshalled sizes, so Marshal.SizeOf,
 * StructureToPtr and PtrToStructure can move each as one block of unmanaged memory; each MarshalAs
 * Bool field takes a four-byte Win32 BOOL.
 */
using System.Runtime.InteropServices;

namespace AutoDailyDevKit
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct NotifyUpdateInfo
    {
        public int UpdateType;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct NotifyUninstallInfo
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string uninstallerFilePath;
    }
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct ShowAppInfo
    {
        [MarshalAs(UnmanagedType.Bool)]
        public bool showApp;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct AppExitInfo
    {
        [MarshalAs(UnmanagedType.Bool)]
        public bool appExit;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct NotifyUsbWpdChangeInfo
    {
        public int changed;
        public int func;
        /// <summary>
        /// ByValTStr fields are inline UTF-16 arrays that include the terminator, so at most 511
        /// characters survive; the struct marshals to 4 + 4 + 1024 + 1024 = 2056 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)]
        public string deviceConfPathName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)]
        public string hardwareIds;
    }
}
