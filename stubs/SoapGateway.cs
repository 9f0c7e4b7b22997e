// Stand-in for the SOAP card gateway: answers IPGApiOrder. An order whose card number passes the
// Luhn check and whose total is above zero is approved; any other is declined, as a SOAP fault
// whose detail holds the order response with the decline.
using System;
using System.Net;
using System.Linq;
using System.Security;
using System.Text;
using System.Xml.Linq;

namespace SOLRANEX.Stubs
{
    public static class SoapGateway
    {
        private const string Envelope = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>{0}</soap:Body></soap:Envelope>";
        private static readonly XNamespace Ipg = "urn:ipgapi";
        private static long _transactionId = 84000000;

        public static (int, string, string) Answer(HttpListenerRequest request, string body)
        {
            var order = XDocument.Parse(body).Descendants(Ipg + "IPGApiOrderRequest").FirstOrDefault();
            if (order == null)
                return (500, "text/xml", string.Format(Envelope, "<soap:Fault><faultcode>soap:Client</faultcode><faultstring>No IPGApiOrderRequest</faultstring></soap:Fault>"));
            string orderId = (string)order.Element(Ipg + "OrderId");
            decimal.TryParse((string)order.Element(Ipg + "ChargeTotal"), out decimal total);
            bool approved = total > 0 && StandIns.IsLuhnValid((string)order.Element(Ipg + "CardNumber"));
            long id = ++_transactionId;
            string code = (id % 1000000).ToString("D6");

            var response = new StringBuilder("<ipgapi:IPGApiOrderResponse xmlns:ipgapi=\"urn:ipgapi\">");
            Add(response, "ApprovalCode", approved ? "Y:" + code + ":ACCEPTED" : "N:05:DECLINED");
            if (!approved) Add(response, "ErrorMessage", "Order declined: do not honour");
            Add(response, "IpgTransactionId", id.ToString());
            Add(response, "OrderId", orderId);
            if (approved) Add(response, "ProcessorApprovalCode", code);
            Add(response, "ProcessorResponseCode", approved ? "00" : "05");
            Add(response, "ProcessorResponseMessage", approved ? "Approved" : "Do not honour");
            Add(response, "TDate", DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString());
            response.Append("</ipgapi:IPGApiOrderResponse>");

            if (approved)
                return (200, "text/xml", string.Format(Envelope, response));
            return (500, "text/xml", string.Format(Envelope, "<soap:Fault><faultcode>soap:Client</faultcode><faultstring>Order declined</faultstring><detail>" + response + "</detail></soap:Fault>"));
        }

        private static void Add(StringBuilder xml, string name, string value)
        {
            xml.AppendFormat("<ipgapi:{0}>{1}</ipgapi:{0}>", name, SecurityElement.Escape(value));
        }
    }
}
