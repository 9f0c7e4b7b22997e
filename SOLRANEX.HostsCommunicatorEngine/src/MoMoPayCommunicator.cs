/*
 * SendMessage turns one outgoing message into one REST call. Route, or the notification branch,
 * picks the verb, the relative path and the body. The headers then follow from the configurations
 * and from the host constants imported from MOMOPayConstants. The body is written as JSON, and the
 * call runs through the inherited ExecuteHttp. The route must be known before the headers are
 * built, because the subscription key depends on the path prefix.
 */
using System;
using System.Text;
using Common.Constants;
using Common.Message.IntegrationMessages;
using Common.Message.IntegrationMessages.MOMOPay;
using Common.Message.IntegrationMessages.MOMOPayNotification;
using Newtonsoft.Json;
using RestSharp;
using static Common.Constants.MOMOPayConstants;

namespace SOLRANEX.HostsCommunicatorEngine
{
    /// <summary>
    /// Talks to the MoMo API at ServerIP, its base URL: one HTTP call per SendMessage, chosen by
    /// the configurations' TransactionType. A call carries the merchant's token when given, else
    /// the API user and password of the configurations or of the host. The reply is its status
    /// code and body; no reply at all gives null. A notification (MOMOPayNotificationConfigurations)
    /// is an SMS of version 1 (operational) or version 2 (transaction).
    /// </summary>
    public class MoMoPayCommunicator : HostsCommunicatorWithVariables
    {
        public override ExternalResponseBase SendMessage(ExternalRequestBase message, AdditionalConfigurations additionalConfigurations)
        {
            // Any other configuration type, or null, gets a new MOMOPayConfigurations. Token,
            // credentials, reference and callback then come from that fresh instance, and the host
            // values fill in wherever they are null.
            var configurations = additionalConfigurations as MOMOPayConfigurations ?? new MOMOPayConfigurations();
            var notification = additionalConfigurations as MOMOPayNotificationConfigurations;
            // Route runs only when the configurations are not a notification, so its
            // NotSupportedException never fires for an SMS. A notification posts the message
            // itself as the body.
            var (method, path, body) = notification == null ? Route(configurations, message)
                : (Method.POST, notification.NotificationType == MOMOPayNotificationConstants.MOMOPayNotificationType.OperationalNotification ? "notification/v1_0/sms" : "notification/v2_0/sms", (object)message);
            var request = new RestRequest(path, method);
            // A merchant token wins. Otherwise the user and the password each fall back to the
            // host value separately, and only on null, not on empty. Example: user u and password
            // p give Basic dTpw, the Base64 of u:p.
            if (!string.IsNullOrEmpty(configurations.MerchantToken))
                request.AddHeader("Authorization", "Bearer " + configurations.MerchantToken);
            else
                request.AddHeader("Authorization", "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes((configurations.MomoPayApiUser ?? APIUserId) + ":" + (configurations.MomoPayApiPassword ?? APIUserPassword))));
            // Paths that start with disbursement, which are the transfer routes, take the
            // disbursement key. Collection, oauth and notification paths take the collection key.
            // A null key is sent as an empty header value.
            request.AddHeader("Ocp-Apim-Subscription-Key", (path.StartsWith("disbursement") ? MomoPayDisbursmentPrimaryKey : MomoPayCollectionPrimaryKey) ?? "");
            request.AddHeader("X-Target-Environment", MoMoPayTargetEnvironment ?? "");
            if (!string.IsNullOrEmpty(configurations.RequestReferenceId))
                request.AddHeader("X-Reference-Id", configurations.RequestReferenceId);
            if (!string.IsNullOrEmpty(configurations.BaseURL))
                request.AddHeader("X-Callback-Url", configurations.BaseURL);
            // GET routes carry no body. Serialization uses the runtime type, so every public
            // property of the message goes out, those of the base class included.
            if (body != null)
                request.AddParameter("application/json", JsonConvert.SerializeObject(body), ParameterType.RequestBody);

            var response = ExecuteHttp(request);
            // The status code and the raw content are passed up unparsed, so a non-success status
            // still returns an object.
            return response == null ? null : new MOMOPayExternalRes { ResponseCode = response.StatusCode, ResponseStr = response.Content };
        }

        private static (Method, string, object) Route(MOMOPayConfigurations configurations, ExternalRequestBase message)
        {
            // Read by the two status lookups; when it is null, their paths end in a bare slash.
            string reference = configurations.RequestReferenceId;
            switch (configurations.TransactionType)
            {
                case MOMOPayTransactionType.RequestToPayMerchant:
                    return (Method.POST, "collection/v1_0/requesttopay", message);
                case MOMOPayTransactionType.GetR2PStatus:
                    return (Method.GET, "collection/v1_0/requesttopay/" + reference, null);
                case MOMOPayTransactionType.Transfer:
                    return (Method.POST, "disbursement/v1_0/transfer", message);
                case MOMOPayTransactionType.CheckTransferDetails:
                    return (Method.GET, "disbursement/v1_0/transfer/" + reference, null);
                case MOMOPayTransactionType.Authorize_Merchant_for_Refund:
                    // Example: a MerchantLoginValue of 256 gives login_hint ID:256/MSISDN.
                    return (Method.POST, "collection/v1_0/bc-authorize", new { login_hint = "ID:" + configurations.MerchantLoginValue + "/MSISDN", scope = "refund" });
                case MOMOPayTransactionType.APIAuthorize:
                    // Sends BcAuthRefId as auth_req_id, so that value must be set on the
                    // configurations before this transaction type is sent.
                    return (Method.POST, "collection/oauth2/token", new { grant_type = "urn:openid:params:grant-type:ciba", auth_req_id = configurations.BcAuthRefId, login_hint = configurations.MerchantLoginValue });
                case MOMOPayTransactionType.GetPasswordResetStatus:
                    return (Method.GET, "collection/oauth2/v1_0/passwordreset", null);
                case MOMOPayTransactionType.GetAccountHolderInfo:
                    return (Method.GET, "collection/v1_0/accountholder/msisdn/" + configurations.MerchantLoginValue + "/basicuserinfo", null);
                default:
                    throw new NotSupportedException("MoMo transaction type " + configurations.TransactionType);
            }
        }
    }
}
