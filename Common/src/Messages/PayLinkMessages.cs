/*
 * Requests and responses for generating a QR code, returned directly or for WhatsApp. Every
 * response carries Success and Message from PayLinkResponseBase.
 */
namespace Common.Message.CubeMessages.PayLink
{
    public class PayLinkRequestBase
    {
    }

    public class PayLinkResponseBase
    {
        public bool Success { get; set; }
        public string Message { get; set; }
    }

    /// <summary>
    /// The two flags mVisaQR and TahweelQR are separate booleans, so a request may set both, one or
    /// neither.
    /// </summary>
    public class GenerateQRReq : PayLinkRequestBase
    {
        public decimal Amount { get; set; }
        public string MerchantId { get; set; }
        public string TerminalId { get; set; }
        public string MerchantReference { get; set; }
        public string DateTimeLocalTrxn { get; set; }
        public bool mVisaQR { get; set; }
        public bool TahweelQR { get; set; }
    }

    /// <summary>
    /// TxnId and ISOQR have the same names as the fields of a QROrder.
    /// </summary>
    public class GenerateQRRes : PayLinkResponseBase
    {
        public string TxnId { get; set; }
        public string ISOQR { get; set; }
        public string MName { get; set; }
    }

    public class GenerateQRWhatsAppReq : PayLinkRequestBase
    {
        public string MobileNumber { get; set; }
        public decimal Amount { get; set; }
        public int CurrencyId { get; set; }
        public string MerchantReference { get; set; }
        public string MerchantId { get; set; }
        public string TerminalId { get; set; }
    }

    /// <summary>
    /// Validity is text here, while QROrder keeps it as a DateTime.
    /// </summary>
    public class GenerateQRWhatsAppRes : PayLinkResponseBase
    {
        public string TxnId { get; set; }
        public string SystemReference { get; set; }
        public string MName { get; set; }
        public string Validity { get; set; }
        public string QRImage { get; set; }
    }
}
