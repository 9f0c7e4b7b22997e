/*
 * Completes a pending MomoPay password-reset callback. The stored callback request is loaded by id
 * and handled only while pending. A first host call exchanges the auth request id and mobile
 * number for an access token, and a second call uses that token to fetch the reset status. On an
 * OK, non-empty reply the callback is marked Completed with the raw reply stored and Success is
 * set. The caller is then redirected to the callback URL or, when none is given, sent a push
 * notification. Any failed step leaves Success at its default and returns without throwing.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message.IntegrationMessages.MOMOPay;
using Common.Message.MoMoPayManagement;
using Framework.Manager;
using Newtonsoft.Json;
using SOLRANEX.DBHelper;
using SOLRANEX.HostsCommunicatorEngine;
using System;
using System.Web;


namespace Framework.Core
{
    /// <summary>
    /// Binds the generic reset operation to its concrete request and response types.
    /// </summary>
    public class MoMoPayAuthorizeForResetPassword : GetMoMoPayResetPassword<GetMoMoPayResetPasswordReq, GetMoMoPayResetPasswordRes>
    {
    }
    public class GetMoMoPayResetPassword<T, R> : SOLRANEXOperationBase<T, R>
        where T : GetMoMoPayResetPasswordReq, new()
        where R : GetMoMoPayResetPasswordRes, new()
    {
        public override R ExecuteOperation(T requestParameter)
        {

            R objRes = new R();
            var callbackRequest = MomoPayCallBackRequestDBHelper.GetMomoPayCallBackRequest(requestParameter.Id);
            // Missing or already completed callbacks fall through to an empty response, so
            // repeating a call for the same id does not run the host calls again.
            if (callbackRequest != null && callbackRequest.CallBackStatus == (int)CallBackStatus.Pending)
            {
                // The host is picked by the request's HostId; an unknown id skips all work.
                var host = MWServer.Instance.HostsFactory.GetHost(requestParameter.HostId);
                if (host != null)
                {
                    MOMOPayConfigurations momoPayConfigurations = new MOMOPayConfigurations()
                    {
                        TransactionType = MOMOPayConstants.MOMOPayTransactionType.APIAuthorize,
                        MerchantLoginValue = requestParameter.MobileNumber,
                        BcAuthRefId = requestParameter.auth_req_id
                    };
                    // First call: authorizes using the auth request id, with the mobile number as
                    // the login value.
                    var resAuth = host.SendMessage(null, momoPayConfigurations);
                    if (resAuth != null)
                    {
                        // A direct cast, so a result of another type throws InvalidCastException
                        // instead of giving null.
                        var momoPayResponse = (MOMOPayExternalRes)resAuth;
                        if (momoPayResponse != null && momoPayResponse.ResponseCode == System.Net.HttpStatusCode.OK && !string.IsNullOrWhiteSpace(momoPayResponse.ResponseStr))
                        {
                            // The reply body is parsed as an OAuth token, and only access_token is
                            // used afterwards.
                            var auth = JsonConvert.DeserializeObject<oAuthTokenRes>(momoPayResponse.ResponseStr);
                            if (auth != null && !string.IsNullOrWhiteSpace(auth.access_token))
                            {
                                momoPayConfigurations = new MOMOPayConfigurations()
                                {
                                    TransactionType = MOMOPayConstants.MOMOPayTransactionType.GetPasswordResetStatus,
                                    MerchantToken = auth.access_token
                                };
                                // Second call: only the token is sent, not the mobile number.
                                var response = host.SendMessage(null, momoPayConfigurations);
                                if (response != null)
                                {
                                    momoPayResponse = (MOMOPayExternalRes)response;
                                    if (momoPayResponse != null && momoPayResponse.ResponseCode == System.Net.HttpStatusCode.OK && !string.IsNullOrWhiteSpace(momoPayResponse.ResponseStr))
                                    {
                                        // The completed status is saved before any redirect,
                                        // because the single-argument Redirect ends the request
                                        // and later code does not run.
                                        callbackRequest.CallBackStatus = (int)CallBackStatus.Completed;
                                        callbackRequest.ResponseStr = momoPayResponse.ResponseStr;
                                        MomoPayCallBackRequestDBHelper.SaveMomoPayCallBackRequest(callbackRequest);
                                        objRes.Success = true;
                                        // The callback URL is resolved against the stored BaseURL,
                                        // so a relative path lands under that base. A URL whose
                                        // scheme, host or port differs from the base does not
                                        // redirect, yet Success stays true.
                                        if (!string.IsNullOrWhiteSpace(requestParameter.CallBackURL))
                                        {
                                            // Only to the site of the request's own base URL.
                                            if (Uri.TryCreate(callbackRequest.BaseURL, UriKind.Absolute, out var baseUri) && Uri.TryCreate(baseUri, requestParameter.CallBackURL, out var callBackUri)
                                                && callBackUri.GetLeftPart(UriPartial.Authority) == baseUri.GetLeftPart(UriPartial.Authority))
                                                HttpContext.Current.Response.Redirect(callBackUri.AbsoluteUri);
                                        }
                                        else if (!string.IsNullOrWhiteSpace(requestParameter.FBToken))
                                        {
                                            // The push token is used only when no callback URL is
                                            // supplied.
                                            PushNotificationManager.Notify(requestParameter.FBToken);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Success is true only on the completed path; all other paths return a default
            // response.
            return objRes;
        }
    }
}
