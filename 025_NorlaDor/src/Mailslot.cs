using System;
using System.Runtime.InteropServices;

namespace NorlaDor
{
    /// <summary>
    /// メールスロットへの送信 (受信側は AutoDailyDevKit.MailslotReceiver)
    /// </summary>
    public static class Mailslot
    {
        /// <summary>
        /// 構造体をメールスロットに書き込む。0 で成功、それ以外は Win32 エラーコード。
        /// </summary>
        public static int WriteToMailslot(string mailslotName, Type type, object message)
        {
            var size = Marshal.SizeOf(type);
            var bytes = new byte[size];
            var ptr = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.StructureToPtr(message, ptr, false);
                Marshal.Copy(ptr, bytes, 0, size);
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }

            var hMailslot = Win32NativeApi.CreateFile(mailslotName, Win32NativeApi.GENERIC_WRITE,
                Win32NativeApi.FILE_SHARE_READ, IntPtr.Zero, Win32NativeApi.OPEN_EXISTING,
                Win32NativeApi.FILE_ATTRIBUTE_NORMAL, IntPtr.Zero);
            if (hMailslot == new IntPtr(Win32NativeApi.INVALID_HANDLE_VALUE))
            {
                return Marshal.GetLastWin32Error();
            }

            var errorCode = 0;
            uint written;
            if (!Win32NativeApi.WriteFile(hMailslot, bytes, (uint)size, out written, IntPtr.Zero))
            {
                errorCode = Marshal.GetLastWin32Error();
            }
            Win32NativeApi.CloseHandle(hMailslot);
            return errorCode;
        }

        /// <summary>
        /// サービス (セッション 0) が作成したメールスロットに書き込む。
        /// メールスロット名はセッションをまたいで共通なので、書き込みは WriteToMailslot と同じ。
        /// </summary>
        public static int WriteToMailslotToService(string mailslotName, Type type, object message)
        {
            return WriteToMailslot(mailslotName, type, message);
        }
    }
}
