using System.Security.Cryptography;
using System.Text;
using SOLRANEX.Utilities;

namespace SOLRANEX.Security
{
    public static class SecureHash
    {
        /// <summary>
        /// HMAC-SHA256 of the composed data under the secret key, as upper-case hex.
        /// </summary>
        public static string GenerateSecureHash(string data, string secretKey)
        {
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(secretKey)))
                return HexConverter.ByteArrayToString(hmac.ComputeHash(Encoding.UTF8.GetBytes(data)));
        }
    }
}
