using Common.Constants;
using Newtonsoft.Json;
using RestSharp;

namespace Framework.Manager
{
    /// <summary>
    /// Sends push notifications to devices through the push service.
    /// </summary>
    public static class PushNotificationManager
    {
        /// <summary>
        /// Posts a notification for the device token to the push service and writes its answer to
        /// the message log; a refused or failed send is logged, not thrown.
        /// </summary>
        public static void Notify(string token)
        {
            var client = new RestClient(SysConfigurationManager.GetConfParameterValue(PushNotificationConstants.PushNotificationServiceURL));
            var restRequest = new RestRequest(Method.POST);
            restRequest.AddHeader(PushNotificationConstants.Authorization, string.Format(PushNotificationConstants.ServerKeyFormat, SysConfigurationManager.GetConfParameterValue(PushNotificationConstants.PushNotificationServerKey)));
            restRequest.AddParameter(PushNotificationConstants.ApplicationJson, JsonConvert.SerializeObject(new { to = token }), ParameterType.RequestBody);
            IRestResponse response = client.Execute(restRequest);
            if (response.ErrorException != null)
                LogManager.LogException(response.ErrorException);
            LogManager.LogMessage(string.Format("Push Notification Response for {0}: {1} {2}", token, (int)response.StatusCode, response.Content), 0);
        }
    }
}
