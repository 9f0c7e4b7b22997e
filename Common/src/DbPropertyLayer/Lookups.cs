namespace Common.DbPropertyLayer
{
    /// <summary>
    /// A currency by its ISO 4217 numeric code, with its alphabetic code and minor unit digits.
    /// </summary>
    public class Currency
    {
        public int Id { get; set; }
        public string Describtion { get; set; }
        public int DecimalPlace { get; set; }
    }

    public class State
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public class Country
    {
        public int Id { get; set; }
        public string Iso { get; set; }
    }

    public class TransactionResponse
    {
        public int Code { get; set; }
        public string Description { get; set; }
    }

    public class InventoryTerminal
    {
        public int NodeId { get; set; }
        public string SerialNumber { get; set; }
    }
}
