/*
 * Holds request, reply and settings types for HTTP hosts. SharedRes carries a reply's status code
 * and body, and MOMOPayExternalRes reuses that shape unchanged. MOMOPayConfigurations travels
 * beside a request as its AdditionalConfigurations. The classes with lowercase members are plain
 * data shapes for a transfer request and for the status, authorization, token and account-holder
 * replies.
 */
using System.Net;
using SOLRANEX.HostsCommunicatorEngine;

namespace Common.Message.IntegrationMessages.BankNotificationManagement
{
    /// <summary>
    /// An HTTP host's reply: its status code (none when no reply came) and its body.
    /// </summary>
    public class SharedRes : ExternalResponseBase
    {
        public HttpStatusCode? ResponseCode { get; set; }
        public string ResponseStr { get; set; }
    }
}

namespace Common.Message.IntegrationMessages.MOMOPay
{
    using Common.Message.IntegrationMessages.BankNotificationManagement;

    public class MOMOPayExternalRes : SharedRes
    {
    }

    /// <summary>
    /// What one call to the MoMo API does (TransactionType, one of
    /// MOMOPayConstants.MOMOPayTransactionType) and the values it needs.
    /// </summary>
    public class MOMOPayConfigurations : AdditionalConfigurations
    {
        /// <summary>
        /// Selects which MoMo call the communicator makes with the other values.
        /// </summary>
        public int TransactionType { get; set; }
        public string RequestReferenceId { get; set; }
        public string MerchantLoginValue { get; set; }
        public string BcAuthRefId { get; set; }
        public string MerchantToken { get; set; }
        public string MomoPayApiUser { get; set; }
        public string MomoPayApiPassword { get; set; }
        public string BaseURL { get; set; }
    }

    public class Payer
    {
        public string partyIdType { get; set; }
        public string partyId { get; set; }
    }

    public class MOMOPayTransferReq : ExternalRequestBase
    {
        public string amount { get; set; }
        public string currency { get; set; }
        public string externalId { get; set; }
        /// <summary>
        /// Payer is a party id paired with the kind of id it is.
        /// </summary>
        public Payer payee { get; set; }
        public string payerMessage { get; set; }
        public string payeeNote { get; set; }
    }

    public class GetTransferStatusRes
    {
        public string status { get; set; }
        public string financialTransactionId { get; set; }
    }

    /// <summary>
    /// Has exactly the same shape as a transfer status, a status plus a financial transaction id.
    /// </summary>
    public class GetR2PStatusRes : GetTransferStatusRes
    {
    }

    public class BC_AuthorizeRes
    {
        /// <summary>
        /// Reply holding only the id of an authorization request.
        /// </summary>
        public string auth_req_id { get; set; }
    }

    public class oAuthTokenRes
    {
        /// <summary>
        /// Reply holding only the access token.
        /// </summary>
        public string access_token { get; set; }
    }

    public class AccountHolderInfoRes
    {
        public string given_name { get; set; }
        public string family_name { get; set; }
    }
}
