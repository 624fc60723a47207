/*
 * Checks a license: Register.lic in the settings folder must hold a Base64 RSA signature that
 * verifies, with the built-in public key, against a hash of this machine's details. A missing
 * file, malformed text or failed check gives false.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Com.Model;

namespace Com
{
    /// <summary>
    /// 软件注册验证
    /// </summary>
    public static class SoftwareRegister
    {
        #region 注册验证
        /// <summary>
        /// 验证签名用的公钥（RSA 2048位，模数）；对应的私钥不在本程序中
        /// </summary>
        private const string PublicKeyModulus = "rHftsnYQyZsBEEfcLBEh6CcM8ZHKKydjoVjzKhVa1R+rSLgduDYllbd/5JmtW4CnwM6f1sReanJfzErncNsL8uxAJ7JKwwNHIvP4bhve5i3Csyj3DnNzlSbn6dggqCAZnSjbmonfoR5Hurz8NtOmqSG2smVvPB/GfP3GTNsFBrg13cni6jyI10jhp5jIwaWroNHKP+s12UrE6xr/i9KJyZJxRhbU2cLC53a/ZsVhk/vnPG1sWMXvBpQNqNDp4jVwKhENXnhWM8oBL1Fu3tBAxX3y3po0pSqZ/YIr0NGuc9eJ4NZ2GtUO2d8UvIYTfg7YcV8rYkABDmNzS2mhVShN+w==";

        /// <summary>
        /// 验证签名用的公钥（指数）
        /// </summary>
        private const string PublicKeyExponent = "AQAB";

        /// <summary>
        /// 验证软件是否已注册：注册文件中须有本机机器码的有效签名
        /// </summary>
        /// <returns>已注册返回true</returns>
        public static bool RegisValidate()
        {
            string strFile = Path.Combine(ComSettingModel.SettingFolder(), "Register.lic");
            if (!File.Exists(strFile))
            {
                return false;
            }
            try
            {
                // Trim drops surrounding whitespace, such as a trailing newline, before Base64
                // decoding.
                byte[] signature = Convert.FromBase64String(File.ReadAllText(strFile).Trim());
                using (RSA rsa = RSA.Create())
                {
                    // Only the modulus and exponent are set, so this key can verify but not sign.
                    rsa.ImportParameters(new RSAParameters
                    {
                        Modulus = Convert.FromBase64String(PublicKeyModulus),
                        Exponent = Convert.FromBase64String(PublicKeyExponent)
                    });
                    // Hashes the UTF-8 machine code with SHA-256 and checks the signature with
                    // PKCS#1 v1.5 padding; a mismatch returns false.
                    return rsa.VerifyData(Encoding.UTF8.GetBytes(MachineCode()), signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                }
            }
            catch (FormatException)
            {
                // 注册文件内容不是Base64文本
                return false;
            }
            catch (CryptographicException)
            {
                // 签名长度或格式不符
                return false;
            }
        }

        /// <summary>
        /// 本机机器码：计算机名、处理器数与操作系统版本的SHA256摘要（十六进制）
        /// </summary>
        private static string MachineCode()
        {
            // A change of computer name, processor count or OS version string gives a different
            // code, so an existing license then fails.
            string strInfo = Environment.MachineName + "|" + Environment.ProcessorCount + "|" + Environment.OSVersion.VersionString;
            using (SHA256 sha = SHA256.Create())
            {
                // BitConverter writes bytes as uppercase hex pairs joined by dashes, and removing
                // the dashes leaves 64 characters.
                return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(strInfo))).Replace("-", "");
            }
        }
        #endregion
    }
}
