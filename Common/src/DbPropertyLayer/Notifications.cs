using System;

namespace Common.DbPropertyLayer
{
    public class BankConfiguration
    {
        public long BankId { get; set; }
        public int? HostRefIdForNotification { get; set; }
    }

    /// <summary>
    /// An SMS sent, and the answer it got.
    /// </summary>
    public class SMSLog
    {
        public long Id { get; set; }
        public int SMSAPIType { get; set; }
        public string MobileNumber { get; set; }
        public string Message { get; set; }
        public string Response { get; set; }
        public long? BankId { get; set; }
        public DateTime RequestDateTime { get; set; }
        public DateTime? ResponseDateTime { get; set; }
    }

    /// <summary>
    /// A QR code order: the PWMS transaction behind it and until when it can be paid.
    /// </summary>
    public class QROrder
    {
        public string TxnId { get; set; }
        public long? PWMSTxnId { get; set; }
        public string MerchantId { get; set; }
        public string TerminalId { get; set; }
        public decimal Amount { get; set; }
        public string MerchantReference { get; set; }
        public string ISOQR { get; set; }
        public DateTime Validity { get; set; }
    }
}
