using System;
using System.Text;
using Framework.Manager;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;

namespace SOLRANEX.Security
{
    /// <summary>
    /// Encrypts logged data with RC5 (32-bit words, 12 rounds, PKCS7 padding) under the key of
    /// the configuration parameter RC5EncryptionKey, as base64.
    /// </summary>
    public static class RC5DataEncryption
    {
        public const string KeyParameter = "RC5EncryptionKey";

        public static string EncryptData(string data)
        {
            var cipher = new PaddedBufferedBlockCipher(new RC532Engine(), new Pkcs7Padding());
            cipher.Init(true, new RC5Parameters(Encoding.UTF8.GetBytes(SysConfigurationManager.GetConfParameterValue(KeyParameter)), 12));
            return Convert.ToBase64String(cipher.DoFinal(Encoding.UTF8.GetBytes(data)));
        }
    }
}
