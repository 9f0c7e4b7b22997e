/*
 * Holds the data for a notification to a bank's customer or merchant. The fields cover merchant
 * and terminal ids, a transaction, a pay link, a generated OTP and login credentials; each
 * notification fills the ones its Action needs.
 */
using System;

namespace Common.Message.BankNotificationManagement
{
    /// <summary>
    /// What a notification to a bank's customer or merchant is about.
    /// </summary>
    public class BankNotificationModel
    {
        public int HostRefId { get; set; }
        public string Action { get; set; }
        public string MerchantId { get; set; }
        public long? MerchantRefId { get; set; }
        public string MerchantName { get; set; }
        public string TerminalId { get; set; }
        public int? TerminalNodeId { get; set; }
        public string TransactionId { get; set; }
        /// <summary>
        /// The amount is text, unlike the decimal amounts of the PayLink messages.
        /// </summary>
        public string TransactionAmount { get; set; }
        public DateTime TransactionDateTime { get; set; }
        public string CardHolderName { get; set; }
        public string MaskCard { get; set; }
        public string ExternalReceiptNo { get; set; }
        public string PayLinkUrl { get; set; }
        public string PayerName { get; set; }
        public string MerchantMessage { get; set; }
        /// <summary>
        /// GeneratedOtp, UserName and Password travel here as plain text.
        /// </summary>
        public string GeneratedOtp { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
    }
}
