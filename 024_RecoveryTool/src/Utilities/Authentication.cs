/*
 * Builds the upload auth key: a SHA-1 hash of the UTF-8 bytes of the account ID, a yyyyMMddHHmmss
 * timestamp and a fixed salt. The 20-byte hash is returned as Base64, which is always 28
 * characters.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace RecoveryTool.Utilities
{
    public static class Authentication
    {
        private static readonly string randomstr = "<AUTH_SALT>";

        public static string GetAuthKey(DateTime dateTime, string accountId)
        {
            string rawData = accountId + dateTime.ToString("yyyyMMddHHmmss", new System.Globalization.CultureInfo("en-US")) + randomstr;

            byte[] bytes = Encoding.UTF8.GetBytes(rawData);
            using (SHA1Managed sha1 = new SHA1Managed())
            {
                return Convert.ToBase64String(sha1.ComputeHash(bytes));
            }
        }
    }
}
