using Common.Constants;
using Common.Message.CubeMessages;
using Common.Message.IntegrationMessages;
using Common.Message.IntegrationMessages.BankNotificationManagement;

namespace SOLRANEX.Adapters
{
    /// <summary>
    /// For a bank's shared notification host: the external request is the request its caller
    /// built and set as AdditionalData; the host's answer code and message become the internal
    /// response.
    /// </summary>
    public class SharedMessagesAdapter : MessagesAdapter
    {
        public override ExternalRequestBase ConvertToExternalRequest(ExecuteTransactionReq internalRequest, MessageFormat format)
        {
            return (ExternalRequestBase)AdditionalData;
        }

        public override void ConvertFromExternalResponse(ExternalResponseBase externalResponse, ExecuteTransactionRes internalResponse)
        {
            var response = (externalResponse as SendBankNotificationRes)?.Response;
            internalResponse.ActionCode = response?.ResponseCode;
            internalResponse.Message = response?.ResponseMessage;
        }
    }
}
