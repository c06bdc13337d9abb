/*
 * Holds static helpers: native calls into advapi32 and usblib, message boxes, and account lookup.
 * Serial numbers flow from GetUsbSerialNumber into IsValidSerialNumber, which decides whether a
 * device is listed. GetUserAccountNames runs "net user", parses its console text, and swallows any
 * failure. The message helpers all use the title from the resources.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Windows;

namespace SerialViewer
{
    public static class Util
    {
        // GetUserName()関数
        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool GetUserName(string name, ref int length);

        [DllImport("usblib.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern IntPtr UsbLibGetSerialNumber(int nDrive);

        [DllImport("usblib.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern void UsbLibFreeMemory(IntPtr pMemory);

        /// <summary>
        /// nDrive is passed through unchanged; ReloadDeviceList passes a drive letter's character
        /// code, e.g. 'E' arrives as 69. The returned buffer belongs to usblib.dll, so it is
        /// copied into a string and then freed with UsbLibFreeMemory.
        /// </summary>
        public static string GetUsbSerialNumber(int nDrive)
        {
            IntPtr pSerialNumber = UsbLibGetSerialNumber(nDrive);
            // The string is copied before the buffer is freed. When usblib returns IntPtr.Zero,
            // PtrToStringAuto gives null, which IsValidSerialNumber then rejects.
            string serialNumber = Marshal.PtrToStringAuto(pSerialNumber);
            if (pSerialNumber != IntPtr.Zero)
            {
                UsbLibFreeMemory(pSerialNumber);
            }
            return serialNumber;
        }

        public static bool IsValidSerialNumber(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return false;
            }

            // Whitespace-only input counts as missing: "  " trims to "" and returns false, while "
            // 12 " returns true.
            s = s.Trim();
            if (string.IsNullOrEmpty(s))
            {
                return false;
            }

            return true;
        }

        public static void Info(string msg)
        {
            MessageBox.Show(msg, Properties.Resources.UiTextWindowTitle, MessageBoxButton.OK, MessageBoxImage.Information);
        }
        public static void Alert(string msg)
        {
            MessageBox.Show(msg, Properties.Resources.UiTextWindowTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
        }
        public static bool Confirm(string msg)
        {
            
            // Returns true only for Yes; closing the box or choosing No gives false.
            return MessageBox.Show(msg, Properties.Resources.UiTextWindowTitle, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
        }

        public static List<string> GetUserAccountNames()
        {
            List<string> userAccountNames = new List<string>();
            
            try
            {
                // Any exception, including on empty output where removing the last line fails,
                // ends parsing and returns the names gathered so far, possibly none.
                Process process = new Process();
                process.StartInfo.FileName = "net";
                process.StartInfo.Arguments = "user";
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.UseShellExecute = false;
                process.Start();
                // 出力がパイプのバッファを超えると子プロセスが書込みで止まるため、終了を待つ前に読み切る
                string output = process.StandardOutput.ReadToEnd();
                // The wait comes after ReadToEnd, so the whole output has already been read.
                process.WaitForExit();
                process.Dispose();
                var lines = output.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).ToList();
                //最後の行はコマンドの結果ではないため、削除する
                lines.RemoveAt(lines.Count - 1);

                //アカウント名が記載されている行を探す
                while (lines.Count > 0)
                {
                    // Lines are discarded up to and including the first one starting with eight
                    // hyphens. For output "header", "-----...", "Administrator Guest", plus a
                    // trailing status line, only "Administrator Guest" is left.
                    var line = lines[0];
                    lines.RemoveAt(0);
                    if (line.IndexOf("--------") == 0)//最初がハイフンで始まってたら、次がアカウント
                    {
                        break;
                    }
                }

                //lines内がアカウント名なので、配列に入れる
                foreach (string line in lines)
                {
                    // Each run of spaces separates names, so "Administrator   Guest" adds two
                    // entries. If no hyphen line exists, every line is consumed above and the list
                    // stays empty.
                    var accountNames = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string accountName in accountNames)//空白で区切られているアカウントを列挙
                    {
                        userAccountNames.Add(accountName);
                    }
                }
            }

            catch (Exception)
            {
            }

            return userAccountNames;
        }

        /// <summary>
        /// ユーザ名を取得する
        /// </summary>
        /// <returns></returns>
        public static string GetUserName()
        {
            int length = 256;
            string name = new string('0', length);

            // On return, length counts the terminating null, so a user named "abc" gives length 4
            // and Substring keeps 3 characters.
            GetUserName(name, ref length);
            // 末尾の不要な文字を除去
            return name.Substring(0, length - 1);
        }

    }
}
