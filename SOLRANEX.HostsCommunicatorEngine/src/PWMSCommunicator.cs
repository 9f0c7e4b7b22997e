/*
 * Posts a JSON-serialized request to a configured service URL chosen by action, and deserializes a
 * 200 reply into the caller's type. One shared instance, created on first access to Instance,
 * serves all callers; nothing else is kept between calls.
 */
using Common.Constants;
using Common.Message.IntegrationMessages.PWMS;
using Framework.Manager;
using Newtonsoft.Json;
using RestSharp;
using System.Net;

namespace SOLRANEX.HostsCommunicatorEngine
{
    public class PWMSCommunicator
    {
        private static PWMSCommunicator _instance;
        private PWMSCommunicator() { }
        public static PWMSCommunicator Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new PWMSCommunicator();
                }
                return _instance;
            }
        }
        /// <summary>
        /// Read from configuration on every access, so a changed setting applies to the next
        /// request.
        /// </summary>
        private static string ServiceURL
        {
            get
            {
                return SysConfigurationManager.GetConfParameterValue(PWMSCommunicatorConstants.PWMSServiceURL);
            }
        }
        public T SendRequest<T>(PWMSIntegrationRequestBase request, PWMSCommunicatorActions action, CUBELang lang)
        {
            string json = JsonConvert.SerializeObject(request);
            // This assignment is process-wide: it affects every connection later opened through
            // ServicePointManager, not only this one.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            var client = new RestClient(string.Format(PWMSCommunicatorConstants.ServiceURLFormat, ServiceURL, action));
            var restRequest = new RestRequest(Method.POST);
            restRequest.AddHeader(PWMSCommunicatorConstants.ContentType, PWMSCommunicatorConstants.ApplicationJson);
            restRequest.AddHeader(MwServerConstants.AcceptLanguageHeader, lang.ToString());
            restRequest.AddParameter(PWMSCommunicatorConstants.ApplicationJson, json, ParameterType.RequestBody);
            IRestResponse response = client.Execute(restRequest);
            // A transport error is logged, not thrown; the status check below decides the result.
            if (response.ErrorException != null)
                LogManager.LogException(response.ErrorException);
            // Only status 200 is deserialized into T. Any other status, including other 2xx codes,
            // logs the body and returns default(T), which is null for a reference type.
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                return JsonConvert.DeserializeObject<T>(response.Content);
            }
            LogManager.LogMessage(string.Format("PWMS Response: {0}", response.Content), 0);
            return default(T);
        }
    }
}
