// Stand-in for the PayInterface service: POST /{service} (or /api/{service}) with a JSON request
// that carries ClientId, TxnDateTime and hmac, the HMAC-SHA256 of "ClientId=..&TxnDateTime=.."
// under the client's shared secret. A wrong hmac gets 401; a right one gets 200 with the service,
// the client and the request's time echoed.
using System;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SOLRANEX.Stubs
{
    public static class PayInterfaceService
    {
        public const string SharedSecret = "CUBEPayInterfaceSecret";

        public static (int, string, string) Answer(HttpListenerRequest request, string body)
        {
            var json = JObject.Parse(body);
            string clientId = (string)json["ClientId"], txnDateTime = (string)json["TxnDateTime"];
            string expected;
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(SharedSecret)))
                expected = BitConverter.ToString(hmac.ComputeHash(Encoding.UTF8.GetBytes("ClientId=" + clientId + "&TxnDateTime=" + txnDateTime))).Replace("-", "");
            if (!string.Equals(expected, (string)json["hmac"], StringComparison.OrdinalIgnoreCase))
                return (401, "application/json", "{\"Status\":\"InvalidHmac\"}");
            return (200, "application/json", JsonConvert.SerializeObject(new
            {
                Status = "Success",
                Service = request.Url.Segments.Last(),
                ClientId = clientId,
                TxnDateTime = txnDateTime
            }));
        }
    }
}
