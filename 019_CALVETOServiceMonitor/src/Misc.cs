using Microsoft.Win32;
using System;

namespace CALVETO.Service.Monitor
{
    /// <summary>
    /// その他の便利関数
    /// </summary>
    public static class Misc
    {
        /// <summary>
        /// Aplog情報Registryパス
        /// </summary>
        public static string REG_PATH => string.Format(@"Software{0}\{1}\{2}",
            Environment.Is64BitProcess ? @"\Wow6432Node" : "", "Gardalix", "PasoLog");

        /// <summary>
        /// RegistryからAplog情報を取得
        /// </summary>
        /// <typeparam name="T">フィールドの実型</typeparam>
        /// <param name="regKeyName">フィールド名</param>
        /// <remarks>Registryの内容は<see cref="REG_PATH"/>に関連づけられる。</remarks>
        public static T ReadFromReg<T>(string regKeyName)
        {
            // Returns default(T) when the key, the value or the cast fails; callers cannot tell a
            // missing value from a stored default.
            T value = default(T);
            ReadFromReg<T>(REG_PATH, regKeyName, out value);
            return value;
        }

        /// <summary>
        /// Registryからの情報読み取り
        /// </summary>
        /// <typeparam name="T">フィールドの実型</typeparam>
        /// <param name="regPath">パス</param>
        /// <param name="regKeyName">フィールド名</param>
        /// <param name="value">読み取った値を格納</param>
        /// <returns>読み込み成功可否</returns>
        public static bool ReadFromReg<T>(string regPath, string regKeyName, out T value)
        {
            // The out value is always assigned first, so it stays default(T) on every false
            // return.
            value = default(T);
            try
            {
                using (var hSubKey = Registry.LocalMachine.OpenSubKey(regPath))
                {
                    if (hSubKey == null || hSubKey.GetValue(regKeyName) == null) return false;
                    // The cast is a direct unbox, so the registry type must match T exactly; a
                    // DWORD read as long throws and is caught below as a failed read.
                    value = (T)hSubKey.GetValue(regKeyName);
                }
#pragma warning disable 0168
            }
            catch (Exception ex)
#pragma warning restore 0168
            { return false; }
            return true;
        }
    }
}
