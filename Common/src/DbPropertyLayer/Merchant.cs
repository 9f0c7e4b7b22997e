namespace Common.DbPropertyLayer
{
    public class Merchant
    {
        public long MerchantRefId { get; set; }
        public decimal MerchantId { get; set; }
        public string MerchantName { get; set; }
        public string ContactPersonPhone { get; set; }
        public string Address1 { get; set; }
        public int? StateId { get; set; }
        public int? CountryId { get; set; }
        public int? CategoryCodeId { get; set; }
        public long? MerchantAcqIdForSupportServices { get; set; }
        public bool Enforce3DSecure { get; set; }
        public bool IsAuthCaptureMPGS { get; set; }
    }

    public class Terminal
    {
        public int NodeId { get; set; }
        public string TerminalId { get; set; }
        public long MerchantRefId { get; set; }
    }
}
