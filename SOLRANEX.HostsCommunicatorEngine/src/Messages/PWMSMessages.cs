/*
 * Defines the PWMS request that generates a QR code and the reply that carries its transaction id,
 * QR text and validity.
 */
using System;

namespace Common.Message.IntegrationMessages.PWMS
{
    /// <summary>
    /// Common base for the PWMS requests; it adds no members.
    /// </summary>
    public abstract class PWMSIntegrationRequestBase
    {
    }

    public class PWMSGenerateQRReq : PWMSIntegrationRequestBase
    {
        public decimal Amount { get; set; }
        public string MerchantId { get; set; }
        public string TerminalId { get; set; }
        public string MerchantReference { get; set; }
        public string DateTimeLocalTrxn { get; set; }
        public bool mVisaQR { get; set; }
        public bool TahweelQR { get; set; }
    }

    public class PWMSGenerateQRRes
    {
        public long TxnId { get; set; }
        public string ISOQR { get; set; }
        public DateTime Validity { get; set; }
    }
}
