// Stand-in for the mVisa host: ASCII ISO 8583 messages over one lasting TCP connection, each
// framed by a 2-byte big-endian length. A message is the message type, the bitmap in hex
// (a secondary bitmap when bit 1 is set) and the fields (LLVAR with a 2-digit, LLLVAR with a
// 3-digit length). Every framed request of one read is answered, and all replies go out in one
// write. A reply has the response type, the request's fields without the card data, and field
// 39: "14" when the card number (field 2) fails the Luhn check, else "00" with an approval code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace SOLRANEX.Stubs
{
    public static class MVisaHost
    {
        // kind: n or a fixed characters, L LLVAR, T LLLVAR
        private static readonly Dictionary<int, (char kind, int size)> Spec = new Dictionary<int, (char, int)>
        {
            [2] = ('L', 0), [3] = ('n', 6), [4] = ('n', 12), [7] = ('n', 10), [11] = ('n', 6), [12] = ('n', 6),
            [13] = ('n', 4), [18] = ('n', 4), [19] = ('n', 3), [22] = ('n', 3), [25] = ('n', 2), [32] = ('L', 0),
            [35] = ('L', 0), [37] = ('a', 12), [38] = ('a', 6), [39] = ('a', 2), [41] = ('a', 8), [42] = ('a', 15),
            [43] = ('a', 40), [49] = ('n', 3), [52] = ('a', 16), [62] = ('T', 0), [63] = ('T', 0), [70] = ('n', 3),
            [90] = ('n', 42), [102] = ('L', 0), [103] = ('L', 0), [104] = ('T', 0)
        };

        private static readonly int[] NotEchoed = { 35, 52 };

        public static void Serve(Stream stream)
        {
            var buffer = new byte[9999];
            int read;
            while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
            {
                var replies = new List<byte>();
                for (int i = 0; i + 2 <= read;)
                {
                    int length = buffer[i] << 8 | buffer[i + 1];
                    var reply = Encoding.ASCII.GetBytes(Answer(Encoding.ASCII.GetString(buffer, i + 2, length)));
                    replies.Add((byte)(reply.Length >> 8));
                    replies.Add((byte)reply.Length);
                    replies.AddRange(reply);
                    i += 2 + length;
                }
                stream.Write(replies.ToArray(), 0, replies.Count);
            }
        }

        public static string Answer(string request)
        {
            int position = 4;
            string bitmap = request.Substring(position, 16);
            position += 16;
            if ((Convert.ToInt32(bitmap.Substring(0, 1), 16) & 0x08) != 0)
            {
                bitmap += request.Substring(position, 16);
                position += 16;
            }
            var fields = new SortedDictionary<int, string>();
            for (int f = 2; f <= bitmap.Length * 4; f++)
            {
                if ((Convert.ToInt32(bitmap.Substring((f - 1) / 4, 1), 16) & (0x08 >> ((f - 1) % 4))) == 0) continue;
                var (kind, size) = Spec[f];
                int prefix = kind == 'L' ? 2 : kind == 'T' ? 3 : 0;
                int length = prefix + (prefix > 0 ? int.Parse(request.Substring(position, prefix)) : size);
                fields[f] = request.Substring(position, length);
                position += length;
            }

            string pan = fields.ContainsKey(2) ? fields[2].Substring(2) : null;
            var (responseCode, approvalCode) = StandIns.Authorize(pan);
            foreach (var f in NotEchoed) fields.Remove(f);
            if (approvalCode != null) fields[38] = approvalCode;
            fields[39] = responseCode;

            var bits = new int[fields.Keys.Max() > 64 ? 128 : 64];
            if (bits.Length == 128) bits[0] = 1;
            foreach (var f in fields.Keys) bits[f - 1] = 1;
            var text = new StringBuilder((int.Parse(request.Substring(0, 4)) + 10).ToString("D4"));
            for (int i = 0; i < bits.Length; i += 4)
                text.Append((bits[i] << 3 | bits[i + 1] << 2 | bits[i + 2] << 1 | bits[i + 3]).ToString("X"));
            foreach (var value in fields.Values) text.Append(value);
            return text.ToString();
        }
    }
}
