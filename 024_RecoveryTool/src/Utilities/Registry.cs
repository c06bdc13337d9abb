/*
 * Reads values from two fixed registry keys, one under HKEY_LOCAL_MACHINE and one under
 * HKEY_CURRENT_USER, whose paths come from Constants.Registry. SubkeyFromRegistryKey opens the
 * chosen key read-only, and the throwing GetValue uses it. The bool GetValue wraps that call so
 * that any failure becomes false with a default value.
 */
using Microsoft.Win32;
using System;

namespace RecoveryTool.Utilities
{
    public sealed class Registry
    {
        public enum Subkey
        {
            LocalMachine,
            CurrentUser
        }

        /// <summary>
        /// 安全にレジストリーから値を取得する
        /// </summary>
        /// <typeparam name="T">値の型</typeparam>
        /// <param name="keyName">値の名前</param>
        /// <param name="subkey">サブキー</param>
        /// <param name="keyValue"></param>
        /// <returns>結果</returns>
        public static bool GetValue<T>(string keyName, Subkey subkey, out T keyValue)
        {
            // A missing key, a missing value and a wrong type all throw inside the inner call and
            // all map to false here, so the caller cannot tell them apart.
            try
            {
                keyValue = GetValue<T>(keyName, subkey);
                return true;
            }
            catch (Exception)
            {
                keyValue = default(T);
                return false;
            }
        }

        /// <summary>
        /// レジストリーから値を取得する。
        /// </summary>
        /// <typeparam name="T">値の型</typeparam>
        /// <param name="keyName">値の名前</param>
        /// <param name="subkey">サブキー</param>
        /// <returns>結果</returns>
        public static T GetValue<T>(string keyName, Subkey subkey)
        {
            T retValue;
            // Without nullCheck a missing key yields null, so the GetValue call below throws
            // NullReferenceException rather than the message exception.
            using (RegistryKey rKey = SubkeyFromRegistryKey(subkey))
            {
                object getValue = rKey.GetValue(keyName);
                if (getValue == null)
                {
                    throw new Exception($"There was no information corresponding to the Key name specified in the registry.");
                }

                // Unboxing needs the exact stored type: DWORD values come back as int and string
                // values as string. GetValue<int> on a string value therefore throws
                // InvalidCastException.
                retValue = (T)getValue;
            }

            return retValue;
        }

        /// <summary>
        /// レジストリーから引数のサブキーを取得する。
        /// </summary>
        /// <param name="subkey">サブキー</param>
        /// <param name="nullCheck">サブキーが NULL の場合を検知したいとき true を指定</param>
        /// <returns>RegistryKeyオブジェクトを返す</returns>
        public static RegistryKey SubkeyFromRegistryKey(Subkey subkey, bool nullCheck = false)
        {
            RegistryKey rKey = null;
            switch (subkey)
            {
                case Subkey.LocalMachine:
                    // OpenSubKey with one argument opens the key read-only and returns null when
                    // it is absent. The caller owns the returned key and must dispose it.
                    rKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(Constants.Registry.localMachinePath);
                    break;
                case Subkey.CurrentUser:
                    rKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(Constants.Registry.currentUserPath);
                    break;
            }
            if (nullCheck && rKey == null)
            {
                throw new Exception($"There was no corresponding information for the Subkey specified in the registry. SubKey[{subkey}]");
            }
            return rKey;
        }
    }
}
