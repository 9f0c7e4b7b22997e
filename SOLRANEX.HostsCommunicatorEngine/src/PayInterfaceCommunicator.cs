/*
 * Posts JSON requests to a pay-interface REST service and returns the reply deserialized into the
 * caller's type. SendRequest signs a request that has no hmac yet through AddSecureToRequest,
 * which hashes the client id and a timestamp after ComposeData joins them into a sorted key=value
 * string. It then picks one of three configured base URLs and posts with RestSharp. The single
 * instance is created on first access without locking.
 */
using Common.Constants;
using Common.Message;
using Common.Message.IntegrationMessages.PayInterface;
using Framework.Manager;
using Newtonsoft.Json;
using SOLRANEX.Security;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace SOLRANEX.HostsCommunicatorEngine
{
    public class PayInterfaceCommunicator
    {
        #region Constructor

        private PayInterfaceCommunicator()
        {
        }

        #endregion Constructor

        #region Singleton

        private static PayInterfaceCommunicator _instance;

        public static PayInterfaceCommunicator Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new PayInterfaceCommunicator();
                }
                return _instance;
            }
        }

        #endregion Singleton

        #region Properties

        /// <summary>
        /// This value is read from configuration on every access, so a changed value applies to the
        /// next request.
        /// </summary>
        private static string ServiceUrl
        {
            get
            {
                return SysConfigurationManager.GetConfParameterValue(PayInterfaceCommunicatorConstants.PayInterfaceServiceURL);
            }
        }

        private static string NbgServiceUrl
        {
            get
            {
                return SysConfigurationManager.GetConfParameterValue(PayInterfaceCommunicatorConstants.PayInterfaceApiURL);
            }
        }

        private static string MtnQrServiceUrl
        {
            get
            {
                return SysConfigurationManager.GetConfParameterValue(PayInterfaceCommunicatorConstants.MtnQrPayInterfaceServiceURL);
            }
        }
        #endregion Properties

        #region Methods

        /// <summary>
        /// The URL starts from ServiceUrl. toNbg switches it to NbgServiceUrl only when the API
        /// flag is on, and toQr overrides both, so toNbg and toQr both true gives the QR URL
        /// whatever the flag.
        /// </summary>
        public T SendRequest<T>(PayInterfaceIntegrationRequestBase payInterfaceRequest, PayInterfaceCommunicatorServices service, CUBELang lang, bool toNbg = false, bool toQr = false)
        {
            // A request that already has an hmac is sent with its own ClientId, TxnDateTime and
            // hmac untouched.
            if (string.IsNullOrWhiteSpace(payInterfaceRequest.hmac))
                payInterfaceRequest = AddSecureToRequest(payInterfaceRequest);


            var json = JsonConvert.SerializeObject(payInterfaceRequest);
            var url = string.Format(PayInterfaceCommunicatorConstants.ServiceURLFormat, ServiceUrl, service.ToString());

            var isApiEnabled = SysConfigurationManager.GetConfParamBool(PayInterfaceCommunicatorConstants.PayInterfaceApiEnabled);
            if (toNbg && isApiEnabled)
            {
                url = string.Format(PayInterfaceCommunicatorConstants.NbgServiceURLFormat, NbgServiceUrl, service.ToString());
            }

            if (toQr)
            {
                url = string.Format(PayInterfaceCommunicatorConstants.NbgServiceURLFormat, MtnQrServiceUrl, service.ToString());
            }

                // This setting is process-wide and affects other HTTP clients in the process too.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                var client = new RestClient(url);
            var request = new RestRequest(Method.POST);
            request.AddHeader(PayInterfaceCommunicatorConstants.AcceptLanguageHeader, lang.ToString());
            request.AddHeader(PayInterfaceCommunicatorConstants.ContentType, PayInterfaceCommunicatorConstants.ApplicationJson);
            request.AddParameter(PayInterfaceCommunicatorConstants.ApplicationJson, json, ParameterType.RequestBody);
            // 120000 ms is two minutes, and it applies to the whole call and to each read or
            // write.
            request.Timeout = 120000;
            request.ReadWriteTimeout = 120000;
            var response = client.Execute(request);

            // Any status other than 200 throws with the constant error message, and the body is
            // then not read. This includes other 2xx codes and transport failures that leave no
            // status.
            if (response.StatusCode != HttpStatusCode.OK)
                throw new Exception(PayInterfaceCommunicatorErrorsConstants.PayInterfaceServerError);

            return JsonConvert.DeserializeObject<T>(response.Content);
        }

        public string GenerateRequestSecureHash(Dictionary<string, string> data, string secretKey)
        {
            return SecureHash.GenerateSecureHash(ComposeData(data), secretKey);
        }

        #endregion Methods

        #region Helpers

        private PayInterfaceIntegrationRequestBase AddSecureToRequest(PayInterfaceIntegrationRequestBase request)
        {
            request.ClientId = PayInterfaceCommunicatorConstants.CUBEPayInterfaceClientId;
            // The timestamp is in local time, from a two-digit year down to seconds, giving 12
            // digits.
            request.TxnDateTime = DateTime.Now.ToString("yyMMddHHmmss");
            request.hmac = GenerateRequestSecureHash(new Dictionary<string, string>
                {
                    { PayInterfaceCommunicatorConstants.TxnDateTime, request.TxnDateTime },
                    { PayInterfaceCommunicatorConstants.ClientId, request.ClientId}
                }, PayInterfaceCommunicatorConstants.PayInterfaceSecretKey);

            return request;
        }

        /// <summary>
        /// Sorts the pairs by key and joins them as key=value&amp;, trimming ampersands at either
        /// end; values are not URL-encoded. Example: {"b":"2","a":"1"} gives "a=1&amp;b=2", and a
        /// null dictionary gives an empty string.
        /// </summary>
        private string ComposeData(Dictionary<string, string> requestParameters)
        {
            if (requestParameters == null)
                return string.Empty;

            var queryString = string.Empty;
            requestParameters = requestParameters.OrderBy(x => x.Key).ToDictionary(pair => pair.Key, pair => pair.Value);

            queryString = requestParameters.Aggregate(queryString, (current, item) => current + string.Format("{0}={1}&", item.Key, item.Value));

            return queryString.Trim('&');
        }

        #endregion Helpers
    }
}
