/*
 * Looks up the merchant and its MoMo Pay account, finds the MoMo Pay host of the merchant's bank,
 * and asks that host for the account holder's name by the account's mobile number. A missing
 * account or host, or a reply that is not OK, leaves Success false with a reason in Message. The
 * internal and external request and response JSON go into the base's log fields.
 * SaveCommunicationLogsAndExceptionLogs stores them with the merchant ref id before the method
 * returns.
 */
using System;
using System.Linq;
using System.Net;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message.IntegrationMessages.MOMOPay;
using Common.Message.MoMoPayManagement;
using Newtonsoft.Json;
using SOLRANEX.DBHelper;
using SOLRANEX.HostsCommunicatorEngine;

namespace Framework.Core
{
    /// <summary>
    /// Asks the MoMo host of the merchant's bank for the holder of the merchant's MoMo account.
    /// </summary>
    public class GetMoMoPayMerchantInfo<T, R> : SOLRANEXOperationBase<T, R>
        where T : GetMoMoPayMerchantInfoReq, new()
        where R : GetMoMoPayMerchantInfoRes, new()
    {
        public override R ExecuteOperation(T requestParameter)
        {
            var response = new R();
            InternalRequest = JsonConvert.SerializeObject(requestParameter);
            var merchant = MerchantDBHelper.GetMerchant(requestParameter.MerchantRefId);
            // An unknown merchant, or one without a MoMo Pay account id, gives a null account, and
            // no account lookup is made.
            var account = merchant?.MomoPayAccountId == null ? null : MomoPayAccountDbHelper.GetMomoPayAccount(merchant.MomoPayAccountId.Value);
            var host = MWServer.Instance.HostsFactory.HostsList.FirstOrDefault(s => s.MessageFormat == MessageFormat.MomoPayType && s.BankId == merchant?.BankId);
            if (account == null || host == null)
            {
                // When both the account and the host are missing, the account error is the one
                // reported.
                response.Message = account == null ? MwServerConstants.InvalidMomoPayData : MwServerConstants.HostNotExist;
            }
            else
            {
                var configurations = new MOMOPayConfigurations { TransactionType = MOMOPayConstants.MOMOPayTransactionType.GetAccountHolderInfo, MerchantLoginValue = account.MomoPayMobileNumber };
                ExternalRequest = JsonConvert.SerializeObject(configurations);
                var hostResponse = (MOMOPayExternalRes)host.SendMessage(null, configurations);
                ExternalResponse = JsonConvert.SerializeObject(hostResponse);
                // Only an HTTP 200 reply is parsed, for the given and family names. Any other
                // code, or no reply, returns the host's body text or a read-error message.
                if (hostResponse != null && hostResponse.ResponseCode == HttpStatusCode.OK)
                {
                    var info = JsonConvert.DeserializeObject<AccountHolderInfoRes>(hostResponse.ResponseStr);
                    response.Success = true;
                    response.GivenName = info.given_name;
                    response.FamilyName = info.family_name;
                }
                else
                {
                    response.Message = hostResponse?.ResponseStr ?? MwServerConstants.ErrorInReadingMessageFromServer;
                }
            }
            InternalResponse = JsonConvert.SerializeObject(response);
            SaveCommunicationLogsAndExceptionLogs(new CommunicationLog { RequestDateTime = DateTime.Now.ToString(), MerchantRefId = requestParameter.MerchantRefId }, out _);
            return response;
        }
    }
}
