// Stand-in for the EBS ISO 8583 switch: binary messages over TCP, one exchange per connection.
// A message is a 2-byte length, a 5-byte TPDU, a BCD message type, an 8-byte bitmap and the
// fields (numeric fields BCD; LLVAR with a 1-byte BCD digit count; LLLVAR with a 2-byte BCD byte
// count). The reply has the response type, the TPDU addresses swapped, the request's fields that
// a switch echoes, and field 39: "14" when the card number (field 2) fails the Luhn check,
// else "00" with an approval code in field 38.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace SOLRANEX.Stubs
{
    public static class EbsSwitch
    {
        // kind: n fixed BCD digits, a fixed ASCII bytes, b fixed binary bytes, L LLVAR digits, T LLLVAR bytes
        private static readonly Dictionary<int, (char kind, int size)> Spec = new Dictionary<int, (char, int)>
        {
            [2] = ('L', 0), [3] = ('n', 6), [4] = ('n', 12), [7] = ('n', 10), [11] = ('n', 6), [12] = ('n', 6),
            [13] = ('n', 4), [14] = ('n', 4), [22] = ('n', 3), [23] = ('n', 3), [24] = ('n', 3), [25] = ('n', 2),
            [35] = ('L', 0), [37] = ('a', 12), [38] = ('a', 6), [39] = ('a', 2), [41] = ('a', 8), [42] = ('a', 15),
            [47] = ('T', 0), [48] = ('T', 0), [49] = ('n', 3), [52] = ('b', 8), [54] = ('T', 0), [55] = ('T', 0),
            [60] = ('T', 0), [61] = ('T', 0), [62] = ('T', 0), [63] = ('T', 0), [64] = ('b', 8)
        };

        private static readonly int[] Echoed = { 2, 3, 4, 7, 11, 12, 13, 24, 37, 41, 42, 47, 48, 49 };

        public static void Serve(Stream stream)
        {
            var buffer = new byte[4096];
            int read = stream.Read(buffer, 0, buffer.Length);
            if (read < 17) return;
            var reply = Answer(buffer.Take(read).ToArray());
            stream.Write(reply, 0, reply.Length);
        }

        public static byte[] Answer(byte[] request)
        {
            var tpdu = request.Skip(2).Take(5).ToArray();
            int type = (request[7] >> 4) * 1000 + (request[7] & 0x0F) * 100 + (request[8] >> 4) * 10 + (request[8] & 0x0F);
            var fields = Parse(request, 17, new BitArrayBE(request.Skip(9).Take(8).ToArray()));

            var reply = Echoed.Where(fields.ContainsKey).ToDictionary(f => f, f => fields[f]);
            string pan = fields.ContainsKey(2) ? ToHex(fields[2]).Substring(2, Convert.ToInt32(ToHex(fields[2]).Substring(0, 2))) : null;
            var (responseCode, approvalCode) = StandIns.Authorize(pan);
            if (approvalCode != null)
                reply[38] = Encoding.ASCII.GetBytes(approvalCode);
            reply[39] = Encoding.ASCII.GetBytes(responseCode);

            var body = new List<byte>(new[] { tpdu[0], tpdu[3], tpdu[4], tpdu[1], tpdu[2] });
            int responseType = type + 10;
            body.Add((byte)((responseType / 1000 << 4) | responseType / 100 % 10));
            body.Add((byte)((responseType / 10 % 10 << 4) | responseType % 10));
            var bitmap = new byte[8];
            foreach (var f in reply.Keys) bitmap[(f - 1) / 8] |= (byte)(0x80 >> ((f - 1) % 8));
            body.AddRange(bitmap);
            foreach (var f in reply.Keys.OrderBy(k => k)) body.AddRange(reply[f]);
            return new[] { (byte)(body.Count >> 8), (byte)body.Count }.Concat(body).ToArray();
        }

        /// <summary>
        /// Each field's bytes as they stand in the message, length prefix included.
        /// </summary>
        private static Dictionary<int, byte[]> Parse(byte[] message, int position, BitArrayBE bitmap)
        {
            var fields = new Dictionary<int, byte[]>();
            for (int f = 2; f <= 64; f++)
            {
                if (!bitmap[f]) continue;
                var (kind, size) = Spec[f];
                int length;
                switch (kind)
                {
                    case 'n': length = (size + 1) / 2; break;
                    case 'L': length = 1 + (Convert.ToInt32(ToHex(message, position, 1)) + 1) / 2; break;
                    case 'T': length = 2 + Convert.ToInt32(ToHex(message, position, 2)); break;
                    default: length = size; break;
                }
                fields[f] = message.Skip(position).Take(length).ToArray();
                position += length;
            }
            return fields;
        }

        private static string ToHex(byte[] bytes, int start = 0, int count = -1)
        {
            return BitConverter.ToString(bytes, start, count < 0 ? bytes.Length - start : count).Replace("-", "");
        }

        private class BitArrayBE
        {
            private readonly byte[] _bytes;
            public BitArrayBE(byte[] bytes) { _bytes = bytes; }
            public bool this[int field] => (_bytes[(field - 1) / 8] & (0x80 >> ((field - 1) % 8))) != 0;
        }
    }
}
