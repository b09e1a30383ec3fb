/*
 * Two static helpers: an MD5 hex digest of UTF-8 text, and DES decryption of Base64 text into a
 * UTF-8 string.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace ToolBoxClient
{
    public class EncryptOption
    {
        // 32位MD5（十六进制），upper为true时大写
        public static string Hash_MD5_32(string text, bool upper)
        {
            using (MD5 md5 = MD5.Create())
            {
                // BitConverter writes uppercase pairs joined by dashes, such as "9E-10-7D", so
                // removing the dashes gives "9E107D" and only lowercase needs ToLower.
                string hash = BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", string.Empty);
                return upper ? hash : hash.ToLower();
            }
        }

        // 解密服务器发送的脚本：Base64的DES密文，密钥前8个字符同为Key和IV
        public static string Decrypt(string text, string key)
        {
            using (DES des = DES.Create())
            {
                // DES needs exactly 8 bytes, so the first 8 characters must be ASCII; a key
                // shorter than 8 characters makes Substring throw.
                des.Key = des.IV = Encoding.UTF8.GetBytes(key.Substring(0, 8));
                byte[] cipher = Convert.FromBase64String(text);
                byte[] plain = des.CreateDecryptor().TransformFinalBlock(cipher, 0, cipher.Length);
                return Encoding.UTF8.GetString(plain);
            }
        }
    }
}
