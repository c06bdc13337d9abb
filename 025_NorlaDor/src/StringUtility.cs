using System;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Text;

namespace NorlaDor
{
    /// <summary>
	/// 文字列ユーティリティー
	/// </summary>
    public static class StringUtility
    {
        /// <summary>
        /// MailAddress
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static bool IsMailAddress( string str )
        {
            //Return True If the address is valid
            var isValid = false;
            // Null and empty strings skip the regex and return false.
            if ( !string.IsNullOrEmpty( str ) )
            {
                // "@" "."を含んでいるかを正規表現で検証する
                const string pattern = @"\A[A-Z0-9._%+-]+@[A-Z0-9.-]+\.[A-Z]{2,}\z";
                isValid = Regex.IsMatch( str, pattern, RegexOptions.IgnoreCase );
            }

            return isValid;
        }

        /// <summary>
        /// Hostname
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static bool IsHostName( string str )
        {
            //Return True If the address is valid
            var isValid = false;
            if ( !string.IsNullOrEmpty( str ) )
            {
                // Each dot-separated label is letters, digits and hyphens and may not start or end
                // with a hyphen, so "my-host.local" passes and "-host" fails.
                const string pattern = @"^(([a-zA-Z0-9]|[a-zA-Z0-9][a-zA-Z0-9\-]*[a-zA-Z0-9])\.)*([A-Za-z0-9]|[A-Za-z0-9][A-Za-z0-9\-]*[A-Za-z0-9])$";
                isValid = Regex.IsMatch( str, pattern );
            }

            return isValid;
        }

        /// <summary>
        /// IPアドレス
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static bool IsIpAddress( string str )
        {
            //Return True If the address is valid
            var isValid = false;
            if ( !string.IsNullOrEmpty( str ) )
            {
                isValid = Regex.IsMatch( str, @"^(([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])\.){3}([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])$" );
            }

            return isValid;
        }

        /// <summary>
        /// Hostmane or IPaddress
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static bool IsHostNameOrIpAddress( string str )
        {
            // The IPv4 check runs first, and the host name check decides only when it fails.
            if ( IsIpAddress( str ) )
            {
                return true;
            }

            return IsHostName( str );
        }

        public static bool IsPort( string str )
        {
            //Return True If the port is valid
            var isValid = false;
            int port;
            // The result of TryParse is ignored because a failed parse, including null input,
            // leaves port at 0, which the range check then rejects.
            int.TryParse( str, out port );
            // Ports 1 to 65535 are accepted, so "80" gives true while "0" and "65536" give false.
            if ( 0 < port && port <= 65535 )
            {
                isValid = true;
            }

            return isValid;
        }

        /// <summary>
        /// URL
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static bool IsUrl( string str )
        {
            //Return True If the address is valid
            var isValid = false;
            if ( !string.IsNullOrEmpty( str ) )
            {
                // URL(http(s))を含んでいるかを正規表現で検証する
                const string pattern = @"http(s)?://[\w-\.]+(/[\w- \./?%&=]*)?";
                isValid = Regex.IsMatch( str, pattern, RegexOptions.IgnoreCase );
            }

            return isValid;
        }

        /// <summary>
        /// UNC（ネットワークパス）形式かどうか検証する
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static bool IsUnc( string str )
        {
            var isValid = false;

            // The Uri constructor throws for null or relative input, and the catch turns any such
            // exception into false.
            try
            {
                //\\から始まる場合はUNCの可能性が高い
                var uri = new Uri( str );
                if ( uri != null && uri.IsUnc )
                {
                    isValid = true;
                }
            }
            catch ( Exception )
            {
                return isValid;
            }

            return isValid;
        }

        /// <summary>
        /// 文字列を暗号化する
        /// </summary>
        /// <param name="sourceString">暗号化する文字列</param>
        /// <param name="password">暗号化に使用するパスワード</param>
        /// <returns>暗号化された文字列</returns>
        public static string EncryptString( string sourceString, string password )
        {
            byte[] encrypted;
            // The byte overload does the encryption; this overload only encodes its result as
            // Base64 so it can be stored as text.
            EncryptString( sourceString, password, out encrypted );

            // バイナリデータをBase64で文字列に変更
            return Convert.ToBase64String( encrypted );
        }

        /// <summary>
        /// 文字列を暗号化する
        /// </summary>
        /// <param name="sourceString">暗号化する文字列</param>
        /// <param name="password">暗号化に使用するパスワード</param>
        /// <param name="encrypted">暗号化されたバイナリデータ</param>
        public static void EncryptString( string sourceString, string password, out byte[] encrypted )
        {
            var cryptoServiceProvider = new RijndaelManaged();
            byte[] key, iv;
            // The key and IV sizes come from the provider's KeySize and BlockSize, so with the
            // RijndaelManaged defaults this derives a 32-byte key and a 16-byte IV.
            GenerateKeyFromPassword( password, cryptoServiceProvider.KeySize, out key, cryptoServiceProvider.BlockSize, out iv );
            // Key and IV must be set before CreateEncryptor, which uses the values present at that
            // moment.
            cryptoServiceProvider.Key = key;
            cryptoServiceProvider.IV = iv;

            // 文字列をバイト型配列に変換する
            var strBytes = Encoding.UTF8.GetBytes( sourceString );

            // 対称暗号化オブジェクトの作成
            var decryptor = cryptoServiceProvider.CreateEncryptor();

            // バイト型配列を暗号化する
            var encBytes = decryptor.TransformFinalBlock( strBytes, 0, strBytes.Length );

            // オブジェクトを解放
            decryptor.Dispose();
            cryptoServiceProvider.Dispose();

            encrypted = encBytes;
        }

        /// <summary>
        /// 暗号化された文字列を復号化する
        /// </summary>
        /// <param name="sourceString">暗号化された文字列</param>
        /// <param name="password">暗号化に使用したパスワード</param>
        /// <returns>復号化された文字列</returns>
        public static string DecryptString( string sourceString, string password )
        {
            // Convert.FromBase64String throws a FormatException if the input is not valid Base64.
            return DecryptString( Convert.FromBase64String( sourceString ), password );
        }

        /// <summary>
        /// 暗号化された文字列を復号化する
        /// </summary>
        /// <param name="data">暗号化されたバイナリデータ</param>
        /// <param name="password">暗号化に使用したパスワード</param>
        /// <returns>復号化された文字列</returns>
        public static string DecryptString( byte[] data, string password )
        {
            var cryptoServiceProvider = new RijndaelManaged();
            byte[] key, iv;
            // The key and IV must be derived exactly as in EncryptString; a different password
            // gives different bytes, and TransformFinalBlock can then throw or return wrong text.
            GenerateKeyFromPassword( password, cryptoServiceProvider.KeySize, out key, cryptoServiceProvider.BlockSize, out iv );
            cryptoServiceProvider.Key = key;
            cryptoServiceProvider.IV = iv;

            // 対称暗号化オブジェクトの作成
            var decryptor = cryptoServiceProvider.CreateDecryptor();

            // バイト型配列を復号化する
            var rgbCryptoText = decryptor.TransformFinalBlock( data, 0, data.Length );

            // オブジェクトを解放
            decryptor.Dispose();
            cryptoServiceProvider.Dispose();

            // The bytes are read back as UTF-8, matching the encoding EncryptString used.
            return Encoding.UTF8.GetString( rgbCryptoText );
        }

        /// <summary>
        /// 文字列からキーを作成する
        /// </summary>
        /// <param name="password">基になる文字列</param>
        /// <param name="keySize">作成するキーのサイズ（ビット）</param>
        /// <param name="key">作成されたキーをするバイト配列</param>
        /// <param name="blockSize">作成するIVのサイズ（ビット）</param>
        /// <param name="iv">作成されたIVをするバイト配列</param>
        public static void GenerateKeyFromPassword( string password, int keySize, out byte[] key, int blockSize, out byte[] iv )
        {
            // 暗号強度を増すために8バイト以上の値にすること
            var salt = Encoding.UTF8.GetBytes( "saltは必ず8バイト以上" );
            // The salt is a constant, which makes the derivation repeatable: the same password
            // always produces the same key and IV.
            using ( var deriveBytes = new Rfc2898DeriveBytes( password, salt ) )
            {
                // The iteration count is set before any GetBytes call so that it applies to the
                // derived bytes.
                deriveBytes.IterationCount = 1000;
                //bit->byte
                key = deriveBytes.GetBytes( keySize / 8 );
                // Successive GetBytes calls continue the same derived stream, so the IV is the
                // bytes that follow the key, not a copy of its start.
                iv = deriveBytes.GetBytes( blockSize / 8 );
            }
        }

        public static string UnicodeStrToText( string str )
        {
            return Regex.Replace( str,
                @"\\u([0-9a-f]{4})",
                m => Convert.ToChar( Convert.ToInt32( m.Groups[1].Value, 16 ) ).ToString(),
                RegexOptions.IgnoreCase | RegexOptions.Singleline );
        }
    }
}
