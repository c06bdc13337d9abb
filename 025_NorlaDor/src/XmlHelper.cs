/*
 * Writes objects of any XmlSerializer-compatible type to files and reads them back in one of three
 * forms: plain XML, XML encrypted with Rijndael, or XML XORed byte by byte with an ASCII key. The
 * Rijndael form takes either a key and IV or a password that StringUtility.GenerateKeyFromPassword
 * turns into them. Password overloads only derive key material and then hand off to the key/IV
 * methods. The locked methods wrap the WithNoLock ones, which do the stream work. Stream failures
 * are caught, reported through Message if it is set, and returned as false or default(T).
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Security.Cryptography;

namespace NorlaDor
{
    public static class XmlHelper
    {
        /// <summary>
        /// Optional sink for error text. When it is null, failures are swallowed and only the false
        /// or default(T) return shows them.
        /// </summary>
        public static Action<string> Message { get; set; }

        /// <summary>
        /// Taken by the plain, XOR and key/IV locked methods, so within this process those methods
        /// exclude one another. The lockObj overloads and the WithNoLock methods do not take it.
        /// </summary>
        static object _lockObj = new object();
        #region XML的序列化
        /// <summary>
        /// XML的序列化 最原始的用法 不加密
        /// </summary>
        /// <typeparam name="T">Type要序列化的象</typeparam>
        /// <param name="t"></param>
        /// <param name="path">序列化之后xml的路径</param>
        /// <returns>返回布尔类型 是否成功</returns>
        public static bool SerializeXmlEx<T>(this T t, string path)
        {
            // Stays false unless Serialize and disposal of the file stream both complete.
            bool flag = false;

            lock (_lockObj)
            {

                try
                {
                    var xs = new System.Xml.Serialization.XmlSerializer(typeof(T));
                    // FileMode.Create truncates an existing file first, so a failure during
                    // Serialize leaves it empty or partly written while the method returns false.
                    using (Stream writer = new FileStream(path, FileMode.Create, FileAccess.Write))
                    {
                        xs.Serialize(writer, t);
                    }
                    flag = true;
                }
                catch (Exception err)
                {
                    if (Message != null)
                        Message("SerializeXmlEx error: " + err.ToString());
                }
            }

            return flag;
        }
        #endregion XML的序列化

        #region XML的反序列化
        /// <summary>
        /// XML的反序列化 最原始的用法 不加密
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="t"></param>
        /// <param name="path">要反序列化的xml的路径地址</param>
        /// <returns>返回为成为类型的实体类</returns>
        public static T DeserializeXmlEx<T>(this T t, string path)
        {
            // t is never read here. It only fixes T and allows the extension-call form, for
            // example someInstance.DeserializeXmlEx(path).
            lock (_lockObj)
            {

                try
                {
                    XmlSerializer xs = new System.Xml.Serialization.XmlSerializer(typeof(T));
                    // Uses the constructor's default FileShare.Read, so opening fails if another
                    // handle has the file open for writing. The encrypted and XOR readers below
                    // pass FileShare.ReadWrite instead.
                    using (Stream reader = new FileStream(path, FileMode.Open, FileAccess.Read))
                    {
                        object o = xs.Deserialize(reader);
                        // Guards the cast: a null result is reported as "assert(false)" and turned
                        // into default(T) instead of throwing.
                        if( o != null && o is T )
                            return (T)o;
                        else
                        {
                            if (Message != null)
                                Message("assert(false)");
                            return default(T);
                        }
                    }
                }
                catch (Exception err)
                {
                    // A missing file, an access error and malformed XML all end here with
                    // default(T).
                    if (Message != null)
                        Message("DeserializeXmlEx error: " + err.ToString());
                    return default(T);
                }
            }
        }
        #endregion XML的反序列化

        #region XML序列化和反序列化的重载
        #region XML文件的序列化

        /// <summary>
        /// XML加密序列化
        /// </summary>
        /// <typeparam name="T">Type要序列化的象 </typeparam>
        /// <param name="t"></param>
        /// <param name="filePath">序列化之后xml的路径</param>
        /// <param name="password">加密需要的密码</param>
        /// <returns></returns>
        public static bool SerializeXml<T>(this T t, string filePath, string password)
        {
            // The RijndaelManaged instance only supplies its default KeySize and BlockSize (256
            // and 128 bits) for the derivation and is then disposed. The cipher is created again
            // in the WithNoLock method.
            var rm = new RijndaelManaged();
            byte[] key, iv;

            StringUtility.GenerateKeyFromPassword(password, rm.KeySize, out key, rm.BlockSize, out iv);
            rm.Dispose();

            // Goes through the key/IV overload, so _lockObj is taken there rather than during key
            // derivation.
            return SerializeXml<T>(t, filePath, key, iv);
        }
        #endregion

        #region XML文件的反序列化

        /// <summary>
        /// XML解密反序列化
        /// </summary>
        /// <typeparam name="T">Type要反序列化的象 </typeparam>
        /// <param name="t"></param>
        /// <param name="filePath">要反序列化的xml的路径</param>
        /// <param name="password">解密需要的密码</param>
        /// <returns>返回的一个Type结果</returns>
        public static T DeserializeXml<T>(this T t, string filePath, string password)
        {
            // Passes the same size arguments as the password writer, so reading back needs the
            // password that was used to write.
            var rm = new RijndaelManaged();
            byte[] key, iv;

            StringUtility.GenerateKeyFromPassword(password, rm.KeySize, out key, rm.BlockSize, out iv);
            rm.Dispose();

            return DeserializeXml<T>(t, filePath, key, iv);
        }

        #endregion
        #endregion XML序列化和反序列化公共类

        #region 
        /// <summary>
        /// 加了密码进行加密进行xml的序列化操作
        /// </summary>
        /// <typeparam name="T"> 要操作的类名Type</typeparam>
        /// <param name="t">操作类的实体类</param>
        /// <param name="filePath">序列化后XML存在的路径地址</param>
        /// <param name="password">加密需要的密码</param>
        /// <param name="lockObj">使用的锁对象</param>
        /// <returns>返回的是操作的是否成功的布尔类型</returns>
        public static bool SerializeXml<T>(this T t, string filePath, string password, object lockObj)
        {
            // Key derivation runs before the lock is taken, so only the file work is serialized.
            var rm = new RijndaelManaged();
            byte[] key, iv;

            StringUtility.GenerateKeyFromPassword(password, rm.KeySize, out key, rm.BlockSize, out iv);
            rm.Dispose();

            // Locks the caller's object instead of _lockObj. It excludes only other callers
            // passing the same object, not the methods that lock _lockObj.
            lock (lockObj)
            {
                return SerializeXmlWithNoLock<T>(t, filePath, key, iv);
            }
        }


        /// <summary>
        /// 对用密码加密过的XML进行解密和反序列化操作
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="t"></param>
        /// <param name="filePath">要反序列化的XML存放的位置</param>
        /// <param name="password">需要和XML序列化时候用到的一样的密码</param>
        /// <param name="lockObj">使用的锁对象</param>
        /// <returns></returns>
        public static T DeserializeXml<T>(this T t, string filePath, string password, object lockObj)
        {
            var rm = new RijndaelManaged();
            byte[] key, iv;

            StringUtility.GenerateKeyFromPassword(password, rm.KeySize, out key, rm.BlockSize, out iv);
            rm.Dispose();

            // Same rule as the writer: only holders of the same lockObj are kept out while the
            // file is read.
            lock (lockObj)
            {
                return DeserializeXmlWithNoLock<T>(t, filePath, key, iv);
            }
        }

        /// <summary>
        /// 加了密码进行加密进行xml的序列化操作 不加锁
        /// </summary>
        /// <typeparam name="T"> 要操作的类名Type</typeparam>
        /// <param name="t">操作类的实体类</param>
        /// <param name="filePath">序列化后XML存在的路径地址</param>
        /// <param name="password">加密需要的密码</param>
        /// <returns>返回的是操作的是否成功的布尔类型</returns>
        public static bool SerializeXmlWithNoLock<T>(this T t, string filePath, string password)
        {
            // Intended for callers that already hold a lock of their own. Nothing on this path
            // synchronizes file access.
            var rm = new RijndaelManaged();
            byte[] key, iv;

            StringUtility.GenerateKeyFromPassword(password, rm.KeySize, out key, rm.BlockSize, out iv);
            rm.Dispose();

            return SerializeXmlWithNoLock<T>(t, filePath, key, iv);
        }


        /// <summary>
        /// 对用密码加密过的XML进行解密和反序列化操作 不加锁
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="t"></param>
        /// <param name="filePath">要反序列化的XML存放的位置</param>
        /// <param name="password">需要和XML序列化时候用到的一样的密码</param>
        /// <returns></returns>
        public static T DeserializeXmlWithNoLock<T>(this T t, string filePath, string password)
        {
            // As with the writer, any locking is left to the caller.
            var rm = new RijndaelManaged();
            byte[] key, iv;

            StringUtility.GenerateKeyFromPassword(password, rm.KeySize, out key, rm.BlockSize, out iv);
            rm.Dispose();

            return DeserializeXmlWithNoLock<T>(t, filePath, key, iv);
        }

        /// <summary>
        /// XML加密序列化
        /// </summary>
        /// <typeparam name="T">Type要序列化的象 </typeparam>
        /// <param name="t"></param>
        /// <param name="filePath">序列化之后xml的路径</param>
        /// <param name="key">加密密钥</param>
        /// <param name="iv">初始化向量</param>
        /// <returns></returns>
        public static bool SerializeXml<T>(this T t, string filePath, byte[] key, byte[] iv)
        {
            bool flag = false;

            // Monitor locks are reentrant, so calling this while the same thread already holds
            // _lockObj does not deadlock.
            lock (_lockObj)
            {
                flag = SerializeXmlWithNoLock<T>(t, filePath, key, iv);
            }

            return flag;
        }

        /// <summary>
        /// XML解密反序列化
        /// </summary>
        /// <typeparam name="T">Type要反序列化的象 </typeparam>
        /// <param name="t"></param>
        /// <param name="filePath">要反序列化的xml的路径</param>
        /// <param name="key">解密密钥</param>
        /// <param name="iv">初始化向量</param>
        /// <returns>返回的一个Type结果</returns>
        public static T DeserializeXml<T>(this T t, string filePath, byte[] key, byte[] iv)
        {
            lock (_lockObj)
            {
                return DeserializeXmlWithNoLock<T>(t, filePath, key, iv);
            }
        }

        /// <summary>
        /// XML加密序列化 不加锁
        /// </summary>
        /// <typeparam name="T">Type要序列化的象 </typeparam>
        /// <param name="t"></param>
        /// <param name="filePath">序列化之后xml的路径</param>
        /// <param name="key">加密密钥</param>
        /// <param name="iv">初始化向量</param>
        /// <returns></returns>
        public static bool SerializeXmlWithNoLock<T>(this T t, string filePath, byte[] key, byte[] iv)
        {
            bool flag = false;

            try
            {
                XmlSerializer xs = new XmlSerializer(typeof(T));

                // rm only acts as a factory. CreateEncryptor uses the explicit key and iv, which
                // must fit Rijndael's sizes (16, 24 or 32 key bytes, and 16 IV bytes for the
                // default 128-bit block). Otherwise the thrown exception is caught and false is
                // returned.
                using (var rm = new RijndaelManaged())
                {
                    // The using statement disposes encryptor_stream before writer. Disposing the
                    // CryptoStream writes the final padded block, so the file is complete only
                    // once this block ends.
                    using (var encryptor = rm.CreateEncryptor(key, iv))
                    using (Stream writer = new FileStream(filePath, FileMode.Create, FileAccess.Write), encryptor_stream = new CryptoStream(writer, encryptor, CryptoStreamMode.Write))
                    {
                        xs.Serialize(encryptor_stream, t);
                    }
                }

                // Set only after the streams are disposed, so a failure while writing the last
                // block still returns false.
                flag = true;
            }
            catch (Exception err)
            {
                if (Message != null)
                    Message("SerializeXmlWithNoLock error: " + err.ToString());
            }

            return flag;
        }

        /// <summary>
        /// XML解密反序列化 不加锁
        /// </summary>
        /// <typeparam name="T">Type要反序列化的象 </typeparam>
        /// <param name="t"></param>
        /// <param name="filePath">要反序列化的xml的路径</param>
        /// <param name="key">解密密钥</param>
        /// <param name="iv">初始化向量</param>
        /// <returns>返回的一个Type结果</returns>
        public static T DeserializeXmlWithNoLock<T>(this T t, string filePath, byte[] key, byte[] iv)
        {
            try
            {
                XmlSerializer xs = new XmlSerializer(typeof(T));

                using (var rm = new RijndaelManaged())
                {
                    // FileShare.ReadWrite lets the file be read while another handle holds it open
                    // for writing.
                    using (var decryptor = rm.CreateDecryptor(key, iv))
                    using (Stream reader = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite),
                            decryptor_stream = new CryptoStream(reader, decryptor, CryptoStreamMode.Read))
                    {
                        // A wrong key or IV makes the decrypting stream or the XML parser throw,
                        // which ends in the catch below with default(T).
                        object o = xs.Deserialize(decryptor_stream);
                        if (o != null && o is T)
                            return (T)o;
                        else
                        {
                            if (Message != null)
                                Message("assert(false)");
                            return default(T);
                        }
                    }
                }
            }
            catch (Exception err)
            {
                // Each failure path returns default(T), so a caller can tell a missing file from a
                // wrong key only through Message.
                if (Message != null)
                    Message("DeserializeXmlWithNoLock error: " + err.ToString());
                return default(T);
            }
        }

        /// <summary>
        /// 用异或密码进行加密进行xml的序列化操作
        /// </summary>
        /// <typeparam name="T"> 要操作的类名Type</typeparam>
        /// <param name="t">操作类的实体类</param>
        /// <param name="path">序列化后XML存在的路径地址</param>
        /// <param name="key">加密需要的密码</param>
        /// <returns>返回的是操作的是否成功的布尔类型</returns>
        public static bool SerializeXmlByXorEncryption<T>(this T t, string path, string key)
        {
            // Holds _lockObj for the whole transform, so the other _lockObj methods do not run
            // while the file is being rewritten.
            lock (_lockObj)
            {
                try
                {
                    // ASCII encoding turns each non-ASCII character of key into '?' (0x3F), so all
                    // such characters act as the same key byte.
                    byte[] key_byte_buf = System.Text.ASCIIEncoding.ASCII.GetBytes(key);
                    int key_byte_index = 0;

                    var xs = new XmlSerializer(typeof(T));
                    // UTF-8 without a byte-order mark, so no BOM bytes precede the XML text that
                    // gets XORed.
                    var settings = new System.Xml.XmlWriterSettings()
                    {
                        Encoding = new System.Text.UTF8Encoding(false)
                    };

                    // The XML is built fully in memory first, then copied to the file one byte at
                    // a time with XOR applied.
                    using (MemoryStream plain_mem = new MemoryStream())
                    using (FileStream cipher_fs = new FileStream(path, FileMode.Create, FileAccess.Write))
                    {
                        xs.Serialize(XmlWriter.Create(plain_mem, settings), t);

                        plain_mem.Flush();
                        // Serialization leaves the position at the end. Without rewinding, the
                        // first ReadByte returns -1 and an empty file is written.
                        plain_mem.Seek(0, SeekOrigin.Begin);

                        for (; ; )
                        {
                            int plain_byte = plain_mem.ReadByte();
                            if (plain_byte < 0)
                                break;

                            //异或密码,每个byte轮流对应第i位密码
                            if (key_byte_index == key_byte_buf.Count())
                                key_byte_index = 0;

                            // With key "ab" (0x61, 0x62), plain bytes 0x3C, 0x3F, 0x78 become
                            // 0x3C^0x61=0x5D, 0x3F^0x62=0x5D and 0x78^0x61=0x19. The index wraps
                            // back to 0 after the last key byte.
                            plain_byte = plain_byte ^ key_byte_buf[key_byte_index];

                            // Both operands are byte values, so the result stays in 0..255 and the
                            // cast loses nothing.
                            cipher_fs.WriteByte((byte)plain_byte);

                            key_byte_index++;
                        }
                        cipher_fs.Flush();
                    }
                    return true;
                }
                catch (Exception e)
                {
                    if (Message != null)
                        Message(e.ToString());
                    return false;
                }
            }
        }


        /// <summary>
        /// 对用异或密码加密过的XML进行解密和反序列化操作
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="t"></param>
        /// <param name="filePath">要反序列化的XML存放的位置</param>
        /// <param name="key">密码需要和XML序列化时候用到的一样的密码</param>
        /// <returns></returns>
        public static T DeserializeXmlByXorEncryption<T>(this T t, string filePath, string key)
        {
            // Runs the same XOR loop as the writer. Because (p ^ k) ^ k == p, the same key applied
            // with the same index sequence restores the plain XML.
            lock (_lockObj)
            {
                try
                {
                    byte[] key_byte_buf = System.Text.ASCIIEncoding.ASCII.GetBytes(key);
                    int key_byte_index = 0;

                    var xs = new XmlSerializer(typeof(T));

                    // The whole file is decoded into memory before parsing, so the parser only
                    // ever sees the restored bytes.
                    using (MemoryStream plain_mem = new MemoryStream())
                    using (FileStream cipher_fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        for (; ; )
                        {
                            int cipher_byte = cipher_fs.ReadByte();
                            if (cipher_byte < 0)
                                break;

                            if (key_byte_index == key_byte_buf.Count())
                                key_byte_index = 0;

                            // The key index starts at 0 at the start of the file, as in the
                            // writer, so both sides pair byte n with key byte n mod key length.
                            cipher_byte = cipher_byte ^ key_byte_buf[key_byte_index];

                            plain_mem.WriteByte((byte)cipher_byte);

                            key_byte_index++;
                        }
                        plain_mem.Flush();
                        // Rewinds so the reader starts at the first decoded byte rather than at
                        // the end of the stream.
                        plain_mem.Seek(0, SeekOrigin.Begin);

                        // The reader detects the encoding from the decoded bytes, which the writer
                        // produced as UTF-8 without a BOM.
                        object o = xs.Deserialize(System.Xml.XmlReader.Create(plain_mem));
                        if (o != null && o is T)
                            return (T)o;
                        else
                        {
                            if (Message != null)
                                Message("DeserializeXmlByXorEncryption assert(false)");
                            return default(T);
                        }
                    }
                }
                catch (Exception err)
                {
                    // File, decoding and parsing errors are all reported here and returned as
                    // default(T).
                    if (Message != null)
                        Message("DeserializeXmlByXorEncryption error: " + err.ToString());
                    return default(T);
                }
            }
        }
        #endregion
    }
}
