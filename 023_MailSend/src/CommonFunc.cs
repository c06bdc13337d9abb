/*
 * Builds a masked form of a string for display, and reads the 32-bit registry view to tell whether
 * .NET Framework 4.5 or later is installed.
 */
using System;
using Google.Apis.Gmail.v1;
using Google.Apis.Gmail.v1.Data;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Services;
using Microsoft.Win32;

namespace MailSend
{
    /// <summary>
    /// 共通関数クラス
    /// </summary>
    public static class CommonFunc
    {
        public static string MaskString(string str)
        {
            string s = string.IsNullOrEmpty(str) ? "" : str;
            int l = s.Length;

            if (l == 0)
            {
                return "";
            }

            // Short strings are padded to four characters by repeating the last one, so "ab"
            // becomes "abbb******".
            if (l < 4)
            {
                char c = s[l - 1];
                return s + new string(c, 4 - l) + "******";
            }

            // Longer strings keep only their first four characters, so "password" becomes
            // "pass******".
            return s.Substring(0, 4) + "******";
        }
        /// <summary>
        /// レジストリから.NET Frameworkのバージョンを取得
        /// </summary>
        /// <returns>.NET Frameworkのバージョンが4.5以上か</returns>
        public static bool Get45or451FromRegistry()
        {
            using (RegistryKey ndpKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\"))
            {
                // If the key is missing, the result is false. If there is no Release value,
                // Convert.ToInt32 gives 0, which is below the threshold, so the result is also
                // false.
                if (ndpKey == null || Convert.ToInt32(ndpKey.GetValue("Release")) < 378389)
                {
                    return false;
                }
                return true;
            }
        }
    }
}
