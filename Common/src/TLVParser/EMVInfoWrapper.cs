using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SOLRANEX.Utilities;

namespace SOLRANEX.TLVParser
{
    /// <summary>
    /// One BER-TLV data object of EMV chip data: its tag and its value, both in hex.
    /// </summary>
    public class TLVObject
    {
        public string TagStr { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// The EMV data objects of a card's chip data (ISO 8583 field 55) and the card fields read
    /// from them.
    /// </summary>
    public abstract class EMVInfoWrapper
    {
        public List<TLVObject> ExtractedTLVList { get; protected set; } = new List<TLVObject>();

        public abstract void LoadData(string data);

        public string CardHolderName => Text("5F20");
        public string ApplicationID => Find("4F") ?? Find("84");
        public string ApplicationLabel => Text("50");
        public string ApplicationName => Text("9F12");
        public string CardSeqNum => Find("5F34");

        /// <summary>
        /// The CVM results (9F34) name a signature: CVM code 1E (signature) or 03 (PIN and
        /// signature).
        /// </summary>
        public bool SignatureRequired
        {
            get
            {
                string cvm = Find("9F34");
                int code = cvm == null ? 0 : Convert.ToInt32(cvm.Substring(0, 2), 16) & 0x3F;
                return code == 0x1E || code == 0x03;
            }
        }

        private string Find(string tag)
        {
            return ExtractedTLVList.FirstOrDefault(t => t.TagStr == tag)?.Value;
        }

        private string Text(string tag)
        {
            string value = Find(tag);
            return value == null ? null : Encoding.ASCII.GetString(HexConverter.StringToByteArray(value)).Trim();
        }
    }

    /// <summary>
    /// Chip data given in plain hex.
    /// </summary>
    public class EMVInfoPlainWrapper : EMVInfoWrapper
    {
        public override void LoadData(string data)
        {
            var bytes = HexConverter.StringToByteArray(data);
            ExtractedTLVList = new List<TLVObject>();
            int i = 0;
            while (i < bytes.Length)
            {
                int tagStart = i;
                if ((bytes[i++] & 0x1F) == 0x1F)
                    while ((bytes[i++] & 0x80) != 0) { }
                string tag = BitConverter.ToString(bytes, tagStart, i - tagStart).Replace("-", "");
                int length = bytes[i++];
                if (length > 0x80)
                {
                    int lengthBytes = length & 0x7F;
                    length = 0;
                    for (int n = 0; n < lengthBytes; n++) length = length << 8 | bytes[i++];
                }
                ExtractedTLVList.Add(new TLVObject { TagStr = tag, Value = BitConverter.ToString(bytes, i, length).Replace("-", "") });
                i += length;
            }
        }
    }
}
