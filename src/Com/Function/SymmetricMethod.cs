/*
 * Encrypts and decrypts text with AES under one fixed key. Encrypto puts a fresh random IV in
 * front of the ciphertext and Base64-encodes the result, and Decrypto splits that IV back off, so
 * Decrypto expects exactly Encrypto's output format.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Com.Function
{
    /// <summary>
    /// 对称加密：管线实体存入图形扩展记录前的加密与读出后的解密（AES，Base64文本）
    /// </summary>
    public class SymmetricMethod
    {
        /// <summary>
        /// 固定密钥（256位）；更改后已有图形中的数据将无法读出
        /// </summary>
        private static readonly byte[] Key = Convert.FromBase64String("glDONF7O8BOL0mg8IgUCLyPuwnSGgRWwdf2guXOI4wU=");

        /// <summary>
        /// 加密文本
        /// </summary>
        /// <param name="plain">明文</param>
        /// <returns>Base64密文（前16字节为初始向量）</returns>
        public string Encrypto(string plain)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = Key;
                // A new IV per call means the same text encrypts differently each time.
                aes.GenerateIV();
                using (MemoryStream ms = new MemoryStream())
                {
                    ms.Write(aes.IV, 0, aes.IV.Length);
                    // The CryptoStream must be disposed before ms.ToArray, because disposing it
                    // writes the final padded block.
                    using (CryptoStream cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] bytes = Encoding.UTF8.GetBytes(plain);
                        cs.Write(bytes, 0, bytes.Length);
                    }
                    return Convert.ToBase64String(ms.ToArray());
                }
            }
        }

        /// <summary>
        /// 解密文本
        /// </summary>
        /// <param name="cipher">Encrypto生成的Base64密文</param>
        /// <returns>明文</returns>
        public string Decrypto(string cipher)
        {
            byte[] data = Convert.FromBase64String(cipher);
            using (Aes aes = Aes.Create())
            {
                aes.Key = Key;
                // 16 bytes is the AES block size, which is also the IV length that Encrypto
                // writes.
                byte[] iv = new byte[16];
                Array.Copy(data, iv, iv.Length);
                aes.IV = iv;
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    // With the default CBC mode and PKCS7 padding, wrong or damaged data usually
                    // fails here with a CryptographicException.
                    byte[] bytes = decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
                    return Encoding.UTF8.GetString(bytes);
                }
            }
        }
    }
}
