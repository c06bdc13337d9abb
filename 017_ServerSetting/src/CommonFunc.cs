/*
 * Persists the connection and proxy settings as values under HKEY_LOCAL_MACHINE at App.RegPath. It
 * writes only when the host and port pass StringUtility's checks, and it reports success as a bool
 * instead of throwing.
 */
using Microsoft.Win32;
using AutoDailyDevKit;
using NorlaDor;

namespace ServerSetting
{
    /// <summary>
    /// 共通クラス
    /// </summary>
    public static class CommonFunc
    {
        #region レジストリに設定を書き込む
        /// <summary>
        /// レジストリに設定を書き込む
        /// </summary>
        public static bool WriteToReg(string host, string port, string accountId, string appName, bool connectBySsl, HttpUtility.ProxySettings settings)
        {
            bool executed = false;
            // If either check fails, nothing is written and the method returns false.
            if (StringUtility.IsHostNameOrIpAddress(host) && StringUtility.IsPort(port))
            {
                try
                {
                    // CreateSubKey opens the key or creates it; any exception, such as missing
                    // access rights, is swallowed and the method returns false.
                    using (RegistryKey regKey = Registry.LocalMachine.CreateSubKey(App.RegPath))
                    {
                        regKey.SetValue("host", host);
                        regKey.SetValue("port", int.Parse(port));
                        regKey.SetValue("accountId", accountId);
                        regKey.SetValue("appName", appName);
                        // Booleans are stored as integer values 1 or 0.
                        regKey.SetValue("connectBySsl", connectBySsl ? 1 : 0);
                        regKey.SetValue("proxyMode", settings.ProxyManual ? 1 : 0);
                        regKey.SetValue("proxyAddress", settings.ProxyAddress);
                        regKey.SetValue("proxyPort", settings.ProxyPort);
                        regKey.SetValue("proxyCretification", settings.ProxyAuthentication ? 1 : 0);
                        regKey.SetValue("proxyUser", settings.ProxyUser);
                        regKey.SetValue("proxyPassword", settings.ProxyPassword);
                        // Set only after every SetValue succeeds; a failure midway leaves the
                        // earlier values written but still returns false.
                        executed = true;
                    }
                }
                catch
                {
                }
            }
            return executed;
        }
        #endregion
    }
}
