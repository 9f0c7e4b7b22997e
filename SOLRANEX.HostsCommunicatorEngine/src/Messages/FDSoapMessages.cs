/*
 * Wraps the IPG API order request and reply as external messages; the reply also keeps its XML
 * text.
 */
using SOLRANEX.HostsCommunicatorEngine.IPGAPIWebReference;

namespace Common.Message.IntegrationMessages.FDSoap
{
    public class OrderRequestReq : ExternalRequestBase
    {
        public IPGApiOrderRequest Request { get; set; }
    }

    public class OrderRequestRes : ExternalResponseBase
    {
        public IPGApiOrderResponse Response { get; set; }
        public string ResponseXML { get; set; }
    }
}
