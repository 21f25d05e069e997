/*
 * Decrypts AES-256 text given as Base64, deriving the 32-byte key from a string.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace LocalPlayerV2
{
    /// <summary>
    /// 加解密
    /// </summary>
    public static class EncyptHelper
    {
        /// <summary>
        /// AES-256 解密（ECB，PKCS7，Base64 密文）；密钥为字符串的 UTF-8 字节，补零或截断到 32 字节
        /// </summary>
        public static string DecryptAES256(string cipherText, string key)
        {
            using (var aes = Aes.Create())
            {
                var keyBytes = new byte[32];
                var bytes = Encoding.UTF8.GetBytes(key);
                // The key is fitted to 32 bytes: a 10-byte UTF-8 key fills the first 10 and the
                // other 22 stay zero, while a 40-byte key keeps only its first 32.
                Array.Copy(bytes, keyBytes, Math.Min(bytes.Length, keyBytes.Length));
                aes.Key = keyBytes;
                return Encoding.UTF8.GetString(aes.DecryptEcb(Convert.FromBase64String(cipherText.Trim()), PaddingMode.PKCS7));
            }
        }
    }
}
