using System.Collections.Generic;
using Common.Message.IntegrationMessages;

namespace SOLRANEX.ISOEngine
{
    public enum IsoType
    {
        NUMERIC,
        STRING,
        BINARY,
        LLVAR,
        LLLVAR
    }

    /// <summary>
    /// An ISO 8583 message: its header, its message type (Type is TypeStr read as hex, e.g. "0210"
    /// is 0x210) and its fields by number, each as the text it had in the buffer.
    /// </summary>
    public class IsoMessage : ExternalResponseBase
    {
        public string Header { get; set; }
        public int Type { get; set; }
        public string TypeStr { get; set; }
        public SortedDictionary<int, string> Fields { get; } = new SortedDictionary<int, string>();

        public string GetField(int number)
        {
            return Fields.TryGetValue(number, out string value) ? value : null;
        }
    }
}
