/*
 * Loads ISO 8583 parsing templates from an embedded XML resource once, when the singleton is first
 * used, and groups the field layouts by message format and message type. ParseMessage then decodes
 * a raw buffer in order: the header of the format's length, the four-character hex message type,
 * one or two bitmaps, and each field the bitmap marks, read by its FieldParseInfo. The read
 * position is a single counter passed by ref through ReadBitmap and each field's Parse. Field
 * values are kept as the text they had in the buffer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Common.Constants;
using SOLRANEX.ISOEngine.Parsing;

namespace SOLRANEX.ISOEngine
{
    /// <summary>
    /// The layouts of one message format: its header length, and for each message type an empty
    /// template message and its field parse map.
    /// </summary>
    public class MessageFormatTemplates
    {
        public int HeaderLength { get; set; }
        public Dictionary<int, IsoMessage> TypeTemplates { get; } = new Dictionary<int, IsoMessage>();
        public Dictionary<int, Dictionary<int, FieldParseInfo>> ParseMap { get; } = new Dictionary<int, Dictionary<int, FieldParseInfo>>();
    }

    /// <summary>
    /// Parses ISO 8583 messages by the templates of their message format, which are read from
    /// the templates.xml resource.
    /// </summary>
    public class MessageFactory
    {
        /// <summary>
        /// Code page 28591 maps each byte 0–255 to the char with the same code, so string positions
        /// equal byte offsets and a binary bitmap turns back into its exact bytes in ReadBitmap.
        /// </summary>
        private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);
        private static MessageFactory _instance;

        public static MessageFactory Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MessageFactory();
                }
                return _instance;
            }
        }

        public Dictionary<MessageFormat, MessageFormatTemplates> MessageFormateTemplateList { get; } = new Dictionary<MessageFormat, MessageFormatTemplates>();

        private MessageFactory()
        {
            using (var stream = typeof(MessageFactory).Assembly.GetManifestResourceStream("SOLRANEX.ISOEngine.templates.xml"))
            {
                foreach (var format in XDocument.Load(stream).Root.Elements("format"))
                {
                    var templates = new MessageFormatTemplates { HeaderLength = (int)format.Attribute("headerLength") };
                    // All message types of one format share this one field dictionary. A repeated
                    // field num makes ToDictionary throw.
                    var fields = format.Elements("field").ToDictionary(f => (int)f.Attribute("num"), f => new FieldParseInfo
                    {
                        Type = (IsoType)Enum.Parse(typeof(IsoType), (string)f.Attribute("type")),
                        Length = (int)f.Attribute("length")
                    });
                    // The types attribute is a space-separated list of hex codes; "0200" becomes
                    // 0x200 (512).
                    foreach (var typeStr in ((string)format.Attribute("types")).Split(' '))
                    {
                        int type = Convert.ToInt32(typeStr, 16);
                        templates.TypeTemplates[type] = new IsoMessage { Type = type, TypeStr = typeStr };
                        templates.ParseMap[type] = fields;
                    }
                    // The format name must match a MessageFormat member. A repeated name replaces
                    // the earlier templates.
                    MessageFormateTemplateList[(MessageFormat)Enum.Parse(typeof(MessageFormat), (string)format.Attribute("name"))] = templates;
                }
            }
        }

        /// <summary>
        /// Reads the header, the message type, the bitmap (8 bytes when binaryBitmap is set,
        /// else 16 hex characters; a secondary bitmap follows when field 1 is set) and then
        /// each field the bitmap marks.
        /// </summary>
        public IsoMessage ParseMessage(byte[] buffer, MessageFormat format, bool binaryBitmap)
        {
            var templates = MessageFormateTemplateList[format];
            string data = Latin1.GetString(buffer);
            int position = templates.HeaderLength;
            var message = new IsoMessage { Header = data.Substring(0, position), TypeStr = data.Substring(position, 4) };
            message.Type = Convert.ToInt32(message.TypeStr, 16);
            position += 4;
            // A message type that is not listed in any template of this format stops parsing here,
            // before the bitmap is read.
            if (!templates.ParseMap.TryGetValue(message.Type, out var parseMap))
                throw new FormatException("No template for message type " + message.TypeStr);

            string bitmap = ReadBitmap(data, ref position, binaryBitmap);
            // Bit 0x08 of the first hex digit is field 1, which marks a secondary bitmap.
            // Appending it doubles the bitmap to 32 hex characters, or 128 fields.
            if ((Convert.ToInt32(bitmap.Substring(0, 1), 16) & 0x08) != 0)
                bitmap += ReadBitmap(data, ref position, binaryBitmap);
            // Field 1 is the bitmap flag itself, so the loop starts at field 2. For field 3 the
            // nibble index is (3-1)/4 = 0 and the mask is 0x08 >> 2 = 0x02.
            for (int field = 2; field <= bitmap.Length * 4; field++)
            {
                int nibble = Convert.ToInt32(bitmap.Substring((field - 1) / 4, 1), 16);
                if ((nibble & (0x08 >> ((field - 1) % 4))) != 0)
                    message.Fields[field] = parseMap[field].Parse(data, ref position);
            }
            return message;
        }

        private static string ReadBitmap(string data, ref int position, bool binaryBitmap)
        {
            int length = binaryBitmap ? 8 : 16;
            string bitmap = data.Substring(position, length);
            position += length;
            // Eight binary bytes become 16 upper-case hex characters, so both bitmap forms reach
            // the caller as hex text.
            return binaryBitmap ? BitConverter.ToString(Latin1.GetBytes(bitmap)).Replace("-", "") : bitmap;
        }
    }
}
