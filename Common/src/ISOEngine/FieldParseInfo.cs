namespace SOLRANEX.ISOEngine.Parsing
{
    /// <summary>
    /// How one field is read: a fixed field takes Length characters; an LLVAR or LLLVAR field has
    /// a decimal prefix Length characters wide that gives the number of characters that follow.
    /// </summary>
    public class FieldParseInfo
    {
        public IsoType Type { get; set; }
        public int Length { get; set; }

        public string Parse(string data, ref int position)
        {
            int length = Length;
            if (Type == IsoType.LLVAR || Type == IsoType.LLLVAR)
            {
                length = int.Parse(data.Substring(position, Length));
                position += Length;
            }
            string value = data.Substring(position, length);
            position += length;
            return value;
        }
    }
}
