// Stand-in for the MoMo API. It keeps every request to pay (collection/v1_0/requesttopay) and
// transfer (disbursement/v1_0/transfer) it is sent, by its X-Reference-Id, and answers their
// status from that: FAILED when the payer's or payee's number ends in 0, else SUCCESSFUL; an
// unknown reference is 404. When a request names an X-Callback-Url, the stand-in posts the
// outcome ({externalId, status, financialTransactionId}) there a second later, as JSON, or as
// the PayLink service's SOAP call MoMoPayCallBackURL when the URL ends in .svc.
// bc-authorize gives an auth_req_id for a number (refused, 400, for a number ending in 0), the
// token call turns a known auth_req_id into an access token, and the password-reset status
// answers that token. basicuserinfo names the holder of a number (404 for one ending in 0).
// notification/v1_0/sms sends an SMS to one "+number" (200), notification/v2_0/sms to each of
// receiverAddress (201); a request without receiver or text gets 400.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SOLRANEX.Stubs
{
    public static class MoMoApi
    {
        private static readonly ConcurrentDictionary<string, JObject> Payments = new ConcurrentDictionary<string, JObject>();
        private static readonly ConcurrentDictionary<string, string> Authorizations = new ConcurrentDictionary<string, string>();
        private static readonly ConcurrentDictionary<string, string> Tokens = new ConcurrentDictionary<string, string>();

        public static (int, string, string) Answer(HttpListenerRequest request, string body)
        {
            var path = request.Url.AbsolutePath.Trim('/').Split('/');
            string resource = string.Join("/", path.Take(3));
            // Neither this branch nor the status query below checks the Authorization or
            // subscription-key headers; the MoMo API requires them and turns away a request that
            // lacks them.
            if (request.HttpMethod == "POST" && (resource == "collection/v1_0/requesttopay" || resource == "disbursement/v1_0/transfer"))
            {
                var payment = JObject.Parse(body);
                string party = (string)(payment["payer"] ?? payment["payee"])?["partyId"] ?? "";
                // The outcome is fixed when the request arrives, from the last digit of the
                // payer's or payee's number, so a status query here never sees a payment still
                // pending, unlike the MoMo API, where a payment can stay PENDING until it
                // completes.
                payment["status"] = party.EndsWith("0") ? "FAILED" : "SUCCESSFUL";
                payment["financialTransactionId"] = (Payments.Count + 1000001).ToString();
                Payments[request.Headers["X-Reference-Id"]] = payment;
                CallBack(request.Headers["X-Callback-Url"], new JObject { ["externalId"] = payment["externalId"], ["status"] = payment["status"], ["financialTransactionId"] = payment["financialTransactionId"] });
                return (202, "application/json", "");
            }
            if (request.HttpMethod == "GET" && path.Length == 4 && (resource == "collection/v1_0/requesttopay" || resource == "disbursement/v1_0/transfer"))
            {
                return Payments.TryGetValue(path[3], out JObject payment) ? (200, "application/json", payment.ToString(Formatting.None)) : Error(404, "RESOURCE_NOT_FOUND");
            }
            if (resource == "collection/v1_0/bc-authorize")
            {
                string number = ((string)JObject.Parse(body)["login_hint"] ?? "").Replace("ID:", "").Replace("/MSISDN", "");
                if (number == "" || number.EndsWith("0"))
                    return Error(400, "NOT_ALLOWED");
                string authReqId = Guid.NewGuid().ToString();
                Authorizations[authReqId] = number;
                CallBack(request.Headers["X-Callback-Url"], new JObject { ["auth_req_id"] = authReqId, ["status"] = "SUCCESSFUL" });
                return (202, "application/json", new JObject { ["auth_req_id"] = authReqId, ["interval"] = 5, ["expires_in"] = 3600 }.ToString(Formatting.None));
            }
            if (resource == "collection/oauth2/token")
            {
                string authReqId = (string)JObject.Parse(body)["auth_req_id"] ?? "";
                if (!Authorizations.TryGetValue(authReqId, out string number))
                    return Error(400, "INVALID_AUTH_REQ_ID");
                string token = Convert.ToBase64String(Guid.NewGuid().ToByteArray());
                Tokens[token] = number;
                return (200, "application/json", new JObject { ["access_token"] = token, ["token_type"] = "Bearer", ["expires_in"] = 3600 }.ToString(Formatting.None));
            }
            if (resource == "collection/oauth2/v1_0")
            {
                string token = (request.Headers["Authorization"] ?? "").Replace("Bearer ", "");
                return Tokens.TryGetValue(token, out string number) ? (200, "application/json", new JObject { ["msisdn"] = number, ["status"] = "PASSWORD_RESET" }.ToString(Formatting.None)) : Error(401, "UNAUTHORIZED");
            }
            if (resource == "collection/v1_0/accountholder" && path.Length == 6)
            {
                return path[4].EndsWith("0") ? Error(404, "ACCOUNTHOLDER_NOT_FOUND") : (200, "application/json", new JObject { ["given_name"] = "Holder", ["family_name"] = path[4] }.ToString(Formatting.None));
            }
            if (resource == "notification/v1_0/sms" || resource == "notification/v2_0/sms")
            {
                var sms = JObject.Parse(body);
                bool v1 = resource == "notification/v1_0/sms";
                var receivers = v1 ? new[] { ((string)sms["to"] ?? "").TrimStart('+') } : sms["receiverAddress"]?.ToObject<string[]>() ?? new string[0];
                if (string.IsNullOrEmpty((string)(v1 ? sms["body"] : sms["message"])) || receivers.Length == 0 || receivers.Any(r => r == "" || !r.All(char.IsDigit)))
                    return (400, "application/json", new JObject { ["statusCode"] = "4000", [v1 ? "statusDescription" : "statusMessage"] = "A receiver and a text are required" }.ToString(Formatting.None));
                string sent = "Sent to " + string.Join(", ", receivers);
                return (v1 ? 200 : 201, "application/json", new JObject { ["statusCode"] = "0000", [v1 ? "statusDescription" : "statusMessage"] = sent }.ToString(Formatting.None));
            }
            return Error(404, "RESOURCE_NOT_FOUND");
        }

        private static (int, string, string) Error(int status, string code)
        {
            return (status, "application/json", new JObject { ["code"] = code }.ToString(Formatting.None));
        }

        private static void CallBack(string url, JObject outcome)
        {
            if (string.IsNullOrEmpty(url))
                return;
            Task.Delay(1000).ContinueWith(_ =>
            {
                using (var client = new WebClient())
                {
                    string body = outcome.ToString(Formatting.None);
                    client.Headers[HttpRequestHeader.ContentType] = "application/json";
                    if (url.EndsWith(".svc"))
                    {
                        client.Headers[HttpRequestHeader.ContentType] = "text/xml; charset=utf-8";
                        client.Headers["SOAPAction"] = "\"http://tempuri.org/IPayLink/MoMoPayCallBackURL\"";
                        body = "<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body><MoMoPayCallBackURL xmlns=\"http://tempuri.org/\">"
                            + "<request xmlns:a=\"http://schemas.datacontract.org/2004/07/Common.Message.MoMoPayManagement\">"
                            + string.Concat(outcome.Properties().Where(p => p.Name != "financialTransactionId").OrderBy(p => p.Name, StringComparer.Ordinal).Select(p => "<a:" + p.Name + ">" + System.Security.SecurityElement.Escape((string)p.Value) + "</a:" + p.Name + ">"))
                            + "</request></MoMoPayCallBackURL></s:Body></s:Envelope>";
                    }
                    try { client.UploadString(url, body); }
                    catch (WebException ex) { Console.Error.WriteLine("callback to " + url + ": " + ex.Message); }
                }
            });
        }
    }
}
