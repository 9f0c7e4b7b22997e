// Stand-in for the push service: a POST with the header "Authorization: key=<server key>" and a
// JSON body whose "to" is the device token. A wrong server key gets 401; a request with a token
// gets success 1 with a new message id; one without a token gets failure 1 with the error
// "InvalidRegistration".
using System.Net;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SOLRANEX.Stubs
{
    public static class PushService
    {
        public const string ServerKey = "solranex-push-server-key";

        private static long _messages;

        public static (int, string, string) Answer(HttpListenerRequest request, string body)
        {
            if (request.Headers["Authorization"] != "key=" + ServerKey)
                return (401, "text/plain", "Unauthorized");
            bool sent = !string.IsNullOrWhiteSpace((string)JObject.Parse(body)["to"]);
            object result = sent ? (object)new { message_id = "0:" + Interlocked.Increment(ref _messages) } : new { error = "InvalidRegistration" };
            return (200, "application/json", JsonConvert.SerializeObject(new { success = sent ? 1 : 0, failure = sent ? 0 : 1, results = new[] { result } }));
        }
    }
}
