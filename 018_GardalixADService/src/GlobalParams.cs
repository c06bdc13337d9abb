/*
 * Holds process-wide paths and a message callback for the service. LocalAppDataPath stays empty
 * until a caller assigns it. SettingFolderPath, LogFolderPath, PolicyFilePath and
 * RegistrySettingFilePath derive from it on every read, and reading them creates the settings and
 * log folders when they are missing. Folder-creation errors go to Message instead of being thrown,
 * so a read still returns the path.
 */
using System;
using System.Linq;
using System.IO;
using System.Reflection;
using NorlaDor;

namespace Gardalix.ADService
{
    public static class GlobalParams
    {
        public static readonly string LOGGER_NAME = "CALVETO.Service.Logger";

        public static int cnt;

        #region 記錄訊息
        /// <summary>
        /// Receives diagnostic text such as folder-creation errors; when it is unset those errors
        /// are dropped, since callers invoke it with ?. .
        /// </summary>
        public static Action<string> Message { get; set; }
        #endregion

        #region UninstallRegPath
        public static string UninstallRegPath
        {
            get
            {
                // A 64-bit process gets Wow6432Node\ inserted after SOFTWARE\, while a 32-bit
                // process gets the plain path.
                return string.Format(@"SOFTWARE\{0}Microsoft\Windows\CurrentVersion\Uninstall\PasoLog", Environment.Is64BitProcess ? @"Wow6432Node\" : "");
            }
        }
        #endregion

        public static string LocalAppDataPath = "";

        #region LocalAppDataPathOldVer
        public static string LocalAppDataPathOldVer
        {
            get
            {
                string username = Utility.GetUsername(true);
                // Keeps only the text after the last backslash, so DOMAIN\bob becomes bob before
                // it is placed under Users.
                if (username.Contains("\\")) { username = username.Substring(username.LastIndexOf("\\") + 1); }
                return string.Format(@"{0}\Users\" + username + @"\AppData\Local", Environment.GetEnvironmentVariable("SystemDrive"));
            }
        }
        #endregion

        #region SettingFolderPath
        private static string _SettingFolderPath = null;
        public static string SettingFolderPath
        {
            get
            {
                // Recomputed on each read, so a later assignment to LocalAppDataPath takes effect;
                // that value must end in a backslash because names are appended to it directly.
                _SettingFolderPath = LocalAppDataPath;

                if (!Directory.Exists(_SettingFolderPath))
                {
                    try { Directory.CreateDirectory(_SettingFolderPath); }
                    catch (Exception ex) { Message?.Invoke("Directory.CreateDirectory error: " + ex.ToString()); }
                }

                return _SettingFolderPath;
            }
        }
        #endregion

        #region LogFolderPath
        private static string _LogFolderPath = null;
        public static string LogFolderPath
        {
            get
            {
                // Reading SettingFolderPath here creates the settings folder first, so a single
                // read can create both folder levels.
                _LogFolderPath = SettingFolderPath + "Logs\\";

                if (!Directory.Exists(_LogFolderPath))
                {
                    try { Directory.CreateDirectory(_LogFolderPath); }
                    catch (Exception ex) { Message?.Invoke("Directory.CreateDirectory error: " + ex.ToString()); }
                }

                return _LogFolderPath;
            }
        }
        #endregion

        #region PolicyFilePath
        public static string PolicyFilePath
        {
            get
            {
                return SettingFolderPath + "policy.dat";
            }
        }
        #endregion

        #region RegistrySettingFilePath
        public static string RegistrySettingFilePath
        {
            get
            {
                return SettingFolderPath + "registry.dat";
            }
        }
        #endregion

        #region InstancePath
        public static string InstancePath
        {
            get
            {
                // The trailing backslash lets callers append file names directly.
                return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\";
            }
        }
        #endregion
    }
}
