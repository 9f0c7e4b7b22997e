/*
 * Holds the message and configuration shapes for two notification paths: requests to a bank's
 * shared notification host, with a wrapped response and ALSARIA settings, and MoMo SMS
 * notifications in a v1 and a v2 form. MoMoPayCommunicator posts a MoMo notification request as
 * its JSON body, each property named as written here, and picks the SMS version from
 * NotificationType. The reply comes back raw, not as one of the response classes in this file.
 */
using SOLRANEX.HostsCommunicatorEngine;

namespace Common.Message.IntegrationMessages.BankNotificationManagement
{
    /// <summary>
    /// A request to a bank's shared notification host.
    /// </summary>
    public class SharedReq : ExternalRequestBase
    {
        public string TranCode { get; set; }
        public string AccessKey { get; set; }
        public string SrcAccount { get; set; }
        public string Message { get; set; }
        public int HostRefId { get; set; }
        public string Action { get; set; }
        public string MerchantId { get; set; }
        public string TerminalId { get; set; }
        public string TransactionAmount { get; set; }
        public string CardHolderName { get; set; }
        public string ExternalReceiptNo { get; set; }
        public string MaskCard { get; set; }
        public string TransactionId { get; set; }
        public string PayLinkUrl { get; set; }
        public string TransactionDateTime { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string PayerName { get; set; }
        public string MerchantMessage { get; set; }
        public string GeneratedOTP { get; set; }
        public string MerchantName { get; set; }
    }

    public class SendBankNotificationRes : ExternalResponseBase
    {
        /// <summary>
        /// Response may be null on a newly built object, so check it before reading its code and
        /// message.
        /// </summary>
        public SendBankNotificationResponse Response { get; set; }
    }

    public class SendBankNotificationResponse
    {
        public string ResponseCode { get; set; }
        public string ResponseMessage { get; set; }
    }

    public class ALSARIAConfigurations : AdditionalConfigurations
    {
        public long? MerchantRefId { get; set; }
        public int? TerminalNodeId { get; set; }
    }
}

namespace Common.Message.IntegrationMessages.MOMOPayNotification
{
    public class MOMOPayNotificationExternalReq : ExternalRequestBase
    {
        public string body { get; set; }
        public string from { get; set; }
        public string to { get; set; }
        /// <summary>
        /// A string, not a bool, so the JSON carries it as a quoted value.
        /// </summary>
        public string isFromRange { get; set; }
    }

    public class MOMOPayNotificationV2ExternalReq : ExternalRequestBase
    {
        public string clientCorrelator { get; set; }
        public string message { get; set; }
        /// <summary>
        /// Serialized as a JSON array, so one v2 notification can name several receivers; with
        /// default serializer settings a null array is written as null, not as an empty array.
        /// </summary>
        public string[] receiverAddress { get; set; }
        public string senderAddress { get; set; }
    }

    public class MOMOPayNotificationExternalRes
    {
        public string statusCode { get; set; }
        public string statusDescription { get; set; }
    }

    public class MOMOPayNotificationV2ExternalRes
    {
        public string statusCode { get; set; }
        public string statusMessage { get; set; }
    }

    public class MOMOPayNotificationConfigurations : AdditionalConfigurations
    {
        /// <summary>
        /// Compared with
        /// MOMOPayNotificationConstants.MOMOPayNotificationType.OperationalNotification: an equal
        /// value sends the v1 SMS path, and any other value, 0 included, sends v2.
        /// </summary>
        public int NotificationType { get; set; }
    }
}
