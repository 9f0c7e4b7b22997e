/*
 * Message texts for server and validation errors, plus the Accept-Language header name.
 * RequestFieldsRequiredError has one slot, so string.Format with Amount, TxnId gives Required
 * fields: Amount, TxnId.
 */
namespace Common.Constants
{
    public static class MwServerConstants
    {
        public const string ServerConnectionError = "Server Connection Error";
        public const string AcceptLanguageHeader = "Accept-Language";
        public const string ErrorInReadingMessageFromServer = "Error in reading message from server";
        public const string HostNotExist = "Host does not exist";
        public const string InvalidAmount = "Invalid amount";
        public const string InvalidMobileNumber = "Invalid mobile number";
        public const string InvalidMomoPayData = "Invalid MoMo pay data";
        public const string InvalidRequest = "Invalid request";
        public const string InvalidTransaction = "Invalid transaction";
        public const string InvalidTxnId = "Invalid transaction id";
        public const string RequestFieldsRequiredError = "Required fields: {0}";
        public const string UserName = "Invalid user name";
    }
}
