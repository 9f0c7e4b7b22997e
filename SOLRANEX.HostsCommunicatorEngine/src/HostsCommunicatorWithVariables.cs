using System;
using Common.Message.IntegrationMessages;
using Framework.Manager;
using RestSharp;

namespace SOLRANEX.HostsCommunicatorEngine
{
    /// <summary>
    /// A communicator that also carries the id of the communication log its exchange belongs to,
    /// under which it logs exceptions. The members a communicator does not use are not
    /// implemented.
    /// </summary>
    public abstract class HostsCommunicatorWithVariables : HostsCommunicator
    {
        public long CommunicationLogId { get; set; }

        public void LogException(Exception ex)
        {
            LogManager.LogException(ex, CommunicationLogId);
        }

        /// <summary>
        /// Sends one HTTP request to ServerIP; no reply at all is logged and gives null.
        /// </summary>
        protected IRestResponse ExecuteHttp(RestRequest request)
        {
            request.Timeout = ConnectionTimeout;
            var response = new RestClient(ServerIP).Execute(request);
            if (response.ResponseStatus == ResponseStatus.Completed)
                return response;
            LogException(response.ErrorException ?? new Exception(response.ErrorMessage));
            return null;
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
