using Common.Constants;
using Common.Message.CubeMessages;
using Common.Message.IntegrationMessages;
using Common.Message.IntegrationMessages.MOMOPay;

namespace SOLRANEX.Adapters
{
    /// <summary>
    /// For the MoMo API: the external request is the MoMo message its caller built and set as
    /// AdditionalData; the reply's status code and body become the internal response.
    /// </summary>
    public class MoMoPayMessagesAdapter : MessagesAdapter
    {
        public override ExternalRequestBase ConvertToExternalRequest(ExecuteTransactionReq internalRequest, MessageFormat format)
        {
            return (ExternalRequestBase)AdditionalData;
        }

        public override void ConvertFromExternalResponse(ExternalResponseBase externalResponse, ExecuteTransactionRes internalResponse)
        {
            var response = externalResponse as MOMOPayExternalRes;
            internalResponse.ActionCode = response?.ResponseCode == null ? null : ((int)response.ResponseCode).ToString();
            internalResponse.Message = response?.ResponseStr;
        }
    }
}
