/*
 * Converts between byte arrays and hex text with two characters per byte.
 */
using System;
using System.Linq;

namespace SOLRANEX.Utilities
{
    public static class HexConverter
    {
        public static string ByteArrayToString(byte[] bytes)
        {
            // {0x0A, 0xFF} becomes "0AFF": upper-case, with no separators.
            return BitConverter.ToString(bytes).Replace("-", "");
        }

        public static byte[] StringToByteArray(string hex)
        {
            // An odd trailing character is dropped, so "0A1" gives {0x0A}. A non-hex pair makes
            // Convert.ToByte throw.
            return Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
        }
    }
}
