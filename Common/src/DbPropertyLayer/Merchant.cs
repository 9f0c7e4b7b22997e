/*
 * Merchant and terminal rows as read by the helper queries. A merchant's MerchantRefId links it to
 * its Terminal rows, among which IsDefault and IsDigitalQR mark the default and the digital QR
 * terminal.
 */
namespace Common.DbPropertyLayer
{
    public class Merchant
    {
        public long MerchantRefId { get; set; }
        /// <summary>
        /// A decimal separate from MerchantRefId; GetMerchantByMerchantId matches on this one.
        /// </summary>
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
        public long? BankId { get; set; }
        public long? MomoPayAccountId { get; set; }
        public bool IsMoMoPay { get; set; }
        public bool IsBankCommissionMerchant { get; set; }
        public string MobileNumber { get; set; }
    }

    public class Terminal
    {
        public int NodeId { get; set; }
        public decimal TerminalId { get; set; }
        public long MerchantRefId { get; set; }
        public bool IsDefault { get; set; }
        public bool IsDigitalQR { get; set; }
    }
}
