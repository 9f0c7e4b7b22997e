using Common.Message.IntegrationMessages;

namespace SOLRANEX.HostsCommunicatorEngine
{
    /// <summary>
    /// An ISO 8583 request as the bytes sent to the host.
    /// </summary>
    public class IsoMessageReq : ExternalRequestBase
    {
        public byte[] MessageBuffer { get; set; }
    }

    public enum RoutingResult
    {
        Failed,
        Succeeded,
        FailConnectingToAnyIP,
        NoConnectionAvailable,
        ConnectedToMasterHost
    }
}

namespace SOLRANEX.HostsCommunicatorEngine.NPSCommunicatorMessage
{
    using System.Threading;
    using SOLRANEX.ISOEngine;

    /// <summary>
    /// The event a refund waits on, and the reply that the reader sets before signalling it.
    /// </summary>
    public class ManualResetEventsAdditionalData
    {
        public ManualResetEvent ManualResetEvent { get; set; }
        public IsoMessage IsoMessage { get; set; }
    }
}
