/*
 * Reads the script decryption key from the DecryptWords app setting; the result is null when the
 * setting is absent.
 */
using System.Configuration;

namespace ClientSupport
{
    public class Support
    {
        // 脚本解密密钥，来自客户端配置
        public static string GetDecryptWords()
        {
            return ConfigurationManager.AppSettings["DecryptWords"];
        }
    }
}
