// Stand-in for the SOAP gateway's generated client proxy (outside code, compiled into the host
// communicators): only the members FDSoapCommuincator uses, plus the order fields the stand-in
// gateway reads, in the stand-in's own XML namespace.
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace SOLRANEX.HostsCommunicatorEngine.IPGAPIWebReference
{
    [WebServiceBinding(Name = "IPGApiOrderBinding", Namespace = IPGApiOrderService.Namespace)]
    public class IPGApiOrderService : SoapHttpClientProtocol
    {
        public const string Namespace = "urn:ipgapi";

        [SoapDocumentMethod("", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Bare)]
        [return: XmlElement("IPGApiOrderResponse", Namespace = Namespace)]
        public IPGApiOrderResponse IPGApiOrder([XmlElement("IPGApiOrderRequest", Namespace = Namespace)] IPGApiOrderRequest request)
        {
            return (IPGApiOrderResponse)Invoke("IPGApiOrder", new object[] { request })[0];
        }
    }

    [XmlType(Namespace = IPGApiOrderService.Namespace)]
    public class IPGApiOrderRequest
    {
        public string OrderId { get; set; }
        public decimal ChargeTotal { get; set; }
        public string CardNumber { get; set; }
    }

    [XmlType(Namespace = IPGApiOrderService.Namespace)]
    public class IPGApiOrderResponse
    {
        public string ApprovalCode { get; set; }
        public string ErrorMessage { get; set; }
        public long IpgTransactionId { get; set; }
        public string OrderId { get; set; }
        public string ProcessorApprovalCode { get; set; }
        public string ProcessorResponseCode { get; set; }
        public string ProcessorResponseMessage { get; set; }
        public string TDate { get; set; }
    }
}
