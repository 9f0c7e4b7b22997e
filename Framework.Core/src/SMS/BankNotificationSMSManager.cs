/*
 * Sends an SMS through the notification host configured for a bank and reports whether the host
 * confirmed it. SendSms does nothing and returns false unless both bankId and
 * bankNotificationModel are given and the bank's configuration names a notification host. A host
 * with the shared format receives a SharedReq built from the model. A host with the MoMo Pay
 * notification format receives a V1 or V2 MoMo Pay message, chosen by the host's
 * MomoPaySMSVersion. Both kinds of request go through a MessagesAdapter, which turns the object in
 * AdditionalData into the host's external request before the host sends it.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message.CubeMessages;
using Common.Message.IntegrationMessages;
using Common.Message.IntegrationMessages.BankNotificationManagement;
using Framework.Definitions;
using Framework.Interfaces;
using Framework.Manager;
using SOLRANEX.Adapters;
using SOLRANEX.DBHelper;
using SOLRANEX.HostsCommunicatorEngine;
using Common.Message.BankNotificationManagement;
using Common.Message.IntegrationMessages.MOMOPay;
using Common.Message.IntegrationMessages.MOMOPayNotification;
using Newtonsoft.Json;
using SOLRANEX.Utilities;
using Version = Common.Constants.Version;
using System;
using System.Linq;
using System.Net;

namespace Framework.Core.SMS
{
    public class BankNotificationSMSManager : ISms
    {
        /// <summary>
        /// Returns true only when the host reports a success code. Each other path ends at the
        /// final return false, or throws in the MoMo Pay branch: no host found, an unhandled
        /// format, a null reply or a non-success status.
        /// </summary>
        public bool SendSms(string toMobileNumber, string smsMessage, string logMessage, long communicationLogId = 0, long? bankId = null, BankNotificationModel bankNotificationModel = null)
        {
            if (bankId != null && bankNotificationModel != null)
            {
                var bankConfig = CacheManager.Instance.GetBankConfiguration(bankId.Value);
                // A null HostRefIdForNotification compares false with > 0, so the .Value below is
                // read only when a positive id is set.
                if (bankConfig != null && bankConfig.HostRefIdForNotification > 0)
                {
                    var host = MWServer.Instance.HostsFactory.HostsList.FirstOrDefault(s => s.HostRefId == bankConfig.HostRefIdForNotification.Value);
                    if (host != null && host.MessageFormat == MessageFormat.SharedType)
                    {
                        // Copies the model's fields into the shared request. A TransactionDateTime
                        // of DateTime.MinValue is treated as unset and sent as null; any other
                        // value is formatted day-first with a 24-hour clock.
                        var sharedRequest = new SharedReq()
                        {
                            TranCode = ((int)SharedManagementTransactionTypes.Sms).ToString(),
                            AccessKey = AccessKey.SMS,
                            SrcAccount = toMobileNumber,
                            Message = smsMessage,
                            HostRefId = bankNotificationModel.HostRefId,
                            Action = bankNotificationModel.Action,
                            MerchantId = bankNotificationModel.MerchantId,
                            TerminalId = bankNotificationModel.TerminalId,
                            TransactionAmount = bankNotificationModel.TransactionAmount,
                            CardHolderName = bankNotificationModel.CardHolderName,
                            ExternalReceiptNo = bankNotificationModel.ExternalReceiptNo,
                            MaskCard = bankNotificationModel.MaskCard,
                            TransactionId = bankNotificationModel.TransactionId,
                            PayLinkUrl = bankNotificationModel.PayLinkUrl,
                            TransactionDateTime = bankNotificationModel.TransactionDateTime != DateTime.MinValue ? bankNotificationModel.TransactionDateTime.ToString("dd-MM-yyyy HH:mm:ss") : null,
                            UserName = bankNotificationModel.UserName,
                            Password = bankNotificationModel.Password,
                            PayerName = bankNotificationModel.PayerName,
                            // sms for transaction accept or reject for merchant -- in case of sms 
                            MerchantMessage = bankNotificationModel.MerchantMessage,
                            GeneratedOTP = bankNotificationModel.GeneratedOtp,
                            MerchantName = bankNotificationModel.MerchantName,
                        };
                        var messageAdapter = MessagesAdapter.CreateAdapter(host.MessageType, host.MessageFormat);
                        messageAdapter.AdditionalData = sharedRequest;

                        // The ExecuteTransactionReq passed here is empty. The content comes from
                        // the SharedReq placed in AdditionalData.
                        var request = messageAdapter.ConvertToExternalRequest(new ExecuteTransactionReq(), host.MessageFormat);

                        var additionalConfigurations = new ALSARIAConfigurations() { MerchantRefId = bankNotificationModel?.MerchantRefId, TerminalNodeId = bankNotificationModel?.TerminalNodeId };
                        var response = host.SendMessage(request, additionalConfigurations);
                        if (response != null)
                        {
                            var sendSMSResponse = (SendBankNotificationRes)response;
                            // Only a response code of "0" in the nested Response counts as sent.
                            return sendSMSResponse != null && sendSMSResponse.Response != null && sendSMSResponse.Response.ResponseCode == "0";
                        }
                    }
                    else if (host != null && host.MessageFormat == MessageFormat.MOMOPayNotificationFormat)
                    {
                        // The SMS is logged first, so the returned requestLogId can later be
                        // updated with the status text from the reply.
                        var requestLogId = LogManager.LogSMS(SMSAPIType.MOMOPay, toMobileNumber, logMessage, null, 0, bankId);
                        string request = null;
                        string response = null;
                        string responseCode = null;
                        DateTime? requestDateTime = null;
                        DateTime? responseDateTime = null;

                        ExternalRequestBase momoPayRequest = null;
                        MOMOPayNotificationConfigurations additionalConfigurations = null;
                        try
                        {

                            // V1 sends one number prefixed with "+", with the target environment
                            // as sender. V2 sends the bare number in a one-element array, together
                            // with the host's CorrelationId.
                            if (host.MomoPaySMSVersion == (int)Version.V1)
                            {
                                momoPayRequest = new MOMOPayNotificationExternalReq()
                                {
                                    body = smsMessage,
                                    from = host.MoMoPayTargetEnvironment,
                                    to = $"+{toMobileNumber}",
                                    isFromRange = false.ToString().ToLower()
                                };

                            }
                            else if (host.MomoPaySMSVersion == (int)Version.V2)
                            {
                                momoPayRequest = new MOMOPayNotificationV2ExternalReq()
                                {
                                    clientCorrelator = host.CorrelationId,
                                    message = smsMessage,
                                    receiverAddress = new[] { toMobileNumber },
                                    senderAddress = host.MoMoPayTargetEnvironment
                                };
                            }
                            // The logged copy of the request replaces the message text with ***,
                            // so the SMS body never reaches the message log.
                            request = JsonConvert.SerializeObject(momoPayRequest).Replace(smsMessage, "***");
                            var messageAdapter = MessagesAdapter.CreateAdapter(host.MessageType, host.MessageFormat);
                            messageAdapter.AdditionalData = momoPayRequest;

                            // Tested against MomoPaySMSVersion in the same way as the request
                            // shape above, so the adapter's TransactionTypeId and the notification
                            // type always match the message that was built.
                            if (host.MomoPaySMSVersion == (int)Version.V1)
                            {
                                messageAdapter.TransactionTypeId = 0; //from ova to sender : opt notification
                                additionalConfigurations = new MOMOPayNotificationConfigurations()
                                {
                                    NotificationType = MOMOPayNotificationConstants.MOMOPayNotificationType.OperationalNotification //operational notification
                                };

                            }
                            else if (host.MomoPaySMSVersion == (int)Version.V2)
                            {
                                messageAdapter.TransactionTypeId = 1; //from erp to payer : transactoin notification
                                // MerchantId must parse as a decimal. Otherwise decimal.Parse
                                // throws, and the catch records the message and rethrows.
                                var merchantData = MerchantDBHelper.GetMerchantByMerchantId(decimal.Parse(bankNotificationModel.MerchantId));
                                var countryData = CountryDBHelper.GetCountry(merchantData.CountryId);
                                additionalConfigurations = new MOMOPayNotificationConfigurations()
                                {
                                    NotificationType = MOMOPayNotificationConstants.MOMOPayNotificationType.TransactionNotification, //transaction notification
                                };
                            }

                            var transferRequest = messageAdapter.ConvertToExternalRequest(new ExecuteTransactionReq(), host.MessageFormat);
                            // These two timestamps bracket only the host call, and both appear in
                            // the finally log line.
                            requestDateTime = DateTime.Now;
                            var externalResponse = host.SendMessage(transferRequest, additionalConfigurations);
                            responseDateTime = DateTime.Now;

                            if (externalResponse != null)
                            {

                                var momoPayResponse = (SharedRes)externalResponse;
                                responseCode = momoPayResponse?.ResponseCode?.ToString();

                                // V1 needs HTTP 200 OK and V2 needs HTTP 201 Created, each with a
                                // non-blank body. The body is then deserialized, its status text
                                // is written back to the SMS log row, and statusCode must be
                                // "0000". Any other reply falls through to return false.
                                if (host.MomoPaySMSVersion == (int)Version.V1)
                                {

                                    if (momoPayResponse != null && momoPayResponse.ResponseCode == HttpStatusCode.OK && !string.IsNullOrWhiteSpace(momoPayResponse.ResponseStr))
                                    {
                                        response = momoPayResponse.ResponseStr;
                                        var momoPayResponseResult = JsonConvert.DeserializeObject<MOMOPayNotificationExternalRes>(momoPayResponse.ResponseStr);
                                        LogManager.LogSMS(SMSAPIType.MOMOPay, null, null, momoPayResponseResult?.statusDescription, requestLogId);
                                        return momoPayResponseResult != null && momoPayResponseResult.statusCode == "0000";
                                    }
                                }
                                else if (host.MomoPaySMSVersion == (int)Version.V2)
                                {
                                    if (momoPayResponse != null && momoPayResponse.ResponseCode == HttpStatusCode.Created && !string.IsNullOrWhiteSpace(momoPayResponse.ResponseStr))
                                    {
                                        response = momoPayResponse.ResponseStr;
                                        var momoPayResponseResult = JsonConvert.DeserializeObject<MOMOPayNotificationV2ExternalRes>(momoPayResponse.ResponseStr);
                                        LogManager.LogSMS(SMSAPIType.MOMOPay, null, null, momoPayResponseResult?.statusMessage, requestLogId);
                                        return momoPayResponseResult != null && momoPayResponseResult.statusCode == "0000";
                                    }
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            // The exception text becomes the logged response, and throw passes the
                            // same exception on to the caller.
                            response = ex.Message;
                            throw;
                        }
                        finally
                        {
                            // Runs on success, on a false result and on an exception alike. It
                            // writes one line with both timestamps, the masked request, the raw
                            // response or error text, and the HTTP code.
                            LogManager.LogMessage($"Begin:{requestDateTime.ToString()} Req:{request} - End:{responseDateTime.ToString()} Res:{response}  Response code {responseCode}", (int)VASActionTypes.MMPSMS);
                        }
                    }
                }
            }
            // Reached when no notification host is configured or found, when the format is neither
            // shared nor MoMo Pay notification, or when the reply did not meet the success
            // conditions above.
            return false;
        }
    }
}
