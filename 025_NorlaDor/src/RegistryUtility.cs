using System;
using Microsoft.Win32;

namespace NorlaDor
{
    /// <summary>
    /// レジストリの読み書き
    /// </summary>
    public static class RegistryUtility
    {
        /// <summary>
        /// HKLM から読む
        /// </summary>
        public static bool ReadFromReg<T>(string path, string name, out T value)
        {
            return Read(Registry.LocalMachine, path, name, out value);
        }

        public static bool ReadFromReg(string path, string name, out string value)
        {
            return Read(Registry.LocalMachine, path, name, out value);
        }

        /// <summary>
        /// HKCU から読む
        /// </summary>
        public static bool ReadFromRegCU<T>(string path, string name, out T value)
        {
            return Read(Registry.CurrentUser, path, name, out value);
        }

        /// <summary>
        /// HKCU に書く
        /// </summary>
        public static bool WriteToRegCU(string path, string name, object value)
        {
            try
            {
                using (var key = Registry.CurrentUser.CreateSubKey(path))
                {
                    key.SetValue(name, value);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// プロセスのビット数によらず OS 本来のビューの HKLM から読む
        /// </summary>
        public static bool ReadFromRegLMAnyCpu<T>(string path, string name, out T value)
        {
            return ReadAnyCpu(RegistryHive.LocalMachine, path, name, out value);
        }

        /// <summary>
        /// プロセスのビット数によらず OS 本来のビューの HKCU から読む
        /// </summary>
        public static bool ReadFromRegCUAnyCpu<T>(string path, string name, out T value)
        {
            return ReadAnyCpu(RegistryHive.CurrentUser, path, name, out value);
        }

        private static bool ReadAnyCpu<T>(RegistryHive hive, string path, string name, out T value)
        {
            var view = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;
            try
            {
                using (var root = RegistryKey.OpenBaseKey(hive, view))
                {
                    return Read(root, path, name, out value);
                }
            }
            catch (Exception)
            {
                value = default(T);
                return false;
            }
        }

        private static bool Read<T>(RegistryKey root, string path, string name, out T value)
        {
            value = default(T);
            try
            {
                using (var key = root.OpenSubKey(path))
                {
                    var obj = key?.GetValue(name);
                    if (obj == null)
                    {
                        return false;
                    }
                    value = typeof(T).IsEnum ? (T)Enum.ToObject(typeof(T), obj) : (T)Convert.ChangeType(obj, typeof(T));
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
