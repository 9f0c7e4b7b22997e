// Stand-in for a bank's shared notification host: takes a notification request as JSON and
// answers ResponseCode "0" when it names a mobile number (SrcAccount) and a message, else "1".
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SOLRANEX.Stubs
{
    public static class BankNotificationHost
    {
        public static (int, string, string) Answer(HttpListenerRequest request, string body)
        {
            var json = JObject.Parse(body);
            string mobile = (string)json["SrcAccount"], message = (string)json["Message"];
            bool sent = !string.IsNullOrWhiteSpace(mobile) && !string.IsNullOrWhiteSpace(message);
            return (200, "application/json", JsonConvert.SerializeObject(new
            {
                Response = new { ResponseCode = sent ? "0" : "1", ResponseMessage = sent ? "Sent to " + mobile : "SrcAccount and Message are required" }
            }));
        }
    }
}
