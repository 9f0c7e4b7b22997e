using Common.Message.IntegrationMessages;
using Common.Message.IntegrationMessages.BankNotificationManagement;
using Newtonsoft.Json;
using RestSharp;

namespace SOLRANEX.HostsCommunicatorEngine
{
    /// <summary>
    /// Talks to a bank's shared notification host: posts the request as JSON to ServerIP and
    /// reads its answer; no reply at all gives null.
    /// </summary>
    public class BankNotificationCommunicator : HostsCommunicatorWithVariables
    {
        public override ExternalResponseBase SendMessage(ExternalRequestBase Message, AdditionalConfigurations additionalConfigurations)
        {
            var request = new RestRequest(Method.POST);
            request.AddParameter("application/json", JsonConvert.SerializeObject(Message), ParameterType.RequestBody);
            var response = ExecuteHttp(request);
            return response == null ? null : JsonConvert.DeserializeObject<SendBankNotificationRes>(response.Content);
        }
    }
}
