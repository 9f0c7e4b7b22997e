using System;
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
            var request = new RestRequest(Method.POST) { Timeout = ConnectionTimeout };
            request.AddParameter("application/json", JsonConvert.SerializeObject(Message), ParameterType.RequestBody);
            var response = new RestClient(ServerIP).Execute(request);
            if (response.ResponseStatus != ResponseStatus.Completed)
            {
                LogException(response.ErrorException ?? new Exception(response.ErrorMessage));
                return null;
            }
            return JsonConvert.DeserializeObject<SendBankNotificationRes>(response.Content);
        }

        public override ExternalResponseBase SendMessage(ExternalRequestBase Message)
        {
            throw new NotImplementedException();
        }

        public override ExternalUPGResponseBase SendMessage(ExternalUPGRequestBase Message)
        {
            throw new NotImplementedException();
        }

        public override ExternalResponseBase SendMessageOnConnected(ExternalRequestBase Message)
        {
            throw new NotImplementedException();
        }

        public override bool Connect()
        {
            throw new NotImplementedException();
        }

        public override bool Disconnect()
        {
            throw new NotImplementedException();
        }
    }
}
