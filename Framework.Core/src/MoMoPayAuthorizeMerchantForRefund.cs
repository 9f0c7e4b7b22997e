/*
 * Starts the first stage of a MoMo Pay refund. It checks the request, merchant, transaction and
 * AMS record, then sends an Authorize_Merchant_for_Refund request under a fresh reference GUID to
 * the bank's ISO MoMo Pay host. An Accepted reply saves a pending GetRefundAccessToken callback
 * record, adds a matching entry to MoMoPayCallBackManager.PendingRequests, and records stage one
 * as Processing; any other reply records stage one as Failed. Each outcome writes the
 * communication log with the internal and external JSON, and exceptions are rethrown after
 * logging.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.IntegrationMessages;
using Common.Message.IntegrationMessages.MOMOPay;
using Common.Message.MoMoPayManagement;
using Newtonsoft.Json;
using SOLRANEX.Adapters;
using SOLRANEX.DBHelper;
using SOLRANEX.HostsCommunicatorEngine;
using System;
using System.Linq;
using System.Net;

namespace Framework.Core
{
    /// <summary>
    /// Closes the generic operation over the concrete refund-authorization request and response
    /// types.
    /// </summary>
    public class MoMoPayAuthorizeMerchantForRefund : MoMoPayAuthorizeMerchantForRefund<MoMoPayAuthorizeMerchantForRefundReq, MoMoPayAuthorizeMerchantForRefundRes>
    {

    }
    /// <summary>
    /// T and R must be the refund-authorization request and response or derive from them, and both
    /// need parameterless constructors.
    /// </summary>
    public class MoMoPayAuthorizeMerchantForRefund<T, R> : SOLRANEXOperationBase<T, R>
       where T : MoMoPayAuthorizeMerchantForRefundReq, new()
       where R : MoMoPayAuthorizeMerchantForRefundRes, new()
    {
        /// <summary>
        /// Holds the id returned by each save of the communication log.
        /// </summary>
        private long currCommunicationlogId = 0;


        public override R ExecuteOperation(T requestParameter)
        {

            R returnVal = new R();

            try
            {
                // The request is serialized before the null check, so a null request is still
                // logged, as the JSON null.
                InternalRequest = JsonConvert.SerializeObject(requestParameter);
                if (requestParameter == null)
                {
                    throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest);
                }
                // The merchant must be flagged as MoMo Pay and carry an account id, which is used
                // next to look up the account.
                if (!requestParameter.Merchant.IsMoMoPay || !requestParameter.Merchant.MomoPayAccountId.HasValue)
                {
                    throw new SOLRANEXSystemException(MwServerConstants.InvalidMomoPayData);
                }
                var momoPayAccount = MomoPayAccountDbHelper.GetMomoPayAccount(requestParameter.Merchant.MomoPayAccountId.Value);
                var txn = TransactionDBHelper.GetTransaction(requestParameter.TransactionId);
                if (txn == null)
                {
                    throw new SOLRANEXBusinessException(MwServerConstants.InvalidTransaction);
                }
                // Both the transaction and its AMS record must exist under TransactionId, or the
                // call fails as an invalid transaction.
                var ams = AMSTransactionsDBHelper.GetAMSTransactionByTxnId(requestParameter.TransactionId);
                if (ams == null)
                {
                    throw new SOLRANEXBusinessException(MwServerConstants.InvalidTransaction);
                }
                // The account's mobile number is the merchant login sent to the host and saved
                // with the callback, so a blank one stops the call here.
                if (string.IsNullOrWhiteSpace(momoPayAccount.MomoPayMobileNumber))
                {
                    throw new SOLRANEXSystemException(MwServerConstants.UserName);
                }
                // The host is chosen by the request's BankId, not the merchant's, and must use the
                // ISO MoMo Pay format.
                var host = MWServer.Instance.HostsFactory.HostsList.FirstOrDefault(s => s.MessageFormat == Common.Constants.MessageFormat.ISO_TYPE_MoMoPay && s.BankId == requestParameter.BankId);
                // A missing host throws nothing: the call logs, then returns Sucess false with a
                // HostNotExist message.
                if (host == null)
                {
                    returnVal.Sucess = false;
                    returnVal.Message = MwServerConstants.HostNotExist;
                    InternalResponse = JsonConvert.SerializeObject(returnVal);
                    SaveCommunicationLogsAndExceptionLogs(FillCommunicationLogObj(requestParameter), out currCommunicationlogId);
                    return returnVal;
                }
                // The host's format and type fill the message fields that the base copies into the
                // communication log.
                this.MessageFormatId = (int)host.MessageFormat;
                this.MessageTypeId = (int)host.MessageType;
                MessagesAdapter m_Messagesadapter = MessagesAdapter.CreateAdapter(host.MessageType, host.MessageFormat);

                // The same GUID serves as the reference id sent to the host, the callback record's
                // IdGuid, the PendingRequests key and the ReferenceId returned to the caller.
                var requestReferenceId = Guid.NewGuid();

                MOMOPayConfigurations momoPayConfigurations = new MOMOPayConfigurations()
                {
                    TransactionType = MOMOPayConstants.MOMOPayTransactionType.Authorize_Merchant_for_Refund,
                    RequestReferenceId = requestReferenceId.ToString(),
                    MerchantLoginValue = momoPayAccount.MomoPayMobileNumber,
                    BaseURL = requestParameter.BaseURL
                };
                ExternalRequest = JsonConvert.SerializeObject(momoPayConfigurations);
                var response = host.SendMessage(null, momoPayConfigurations);
                ExternalResponse = JsonConvert.SerializeObject(response);
                var momoPayResponse = (MOMOPayExternalRes)response;
                // Only HTTP 202 Accepted counts as success. The body is then read as the authorize
                // reply, whose auth_req_id lets a later callback find the pending entry.
                var resObj = momoPayResponse?.ResponseCode == HttpStatusCode.Accepted ? JsonConvert.DeserializeObject<BC_AuthorizeRes>(momoPayResponse.ResponseStr) : null;
                if (momoPayResponse == null || momoPayResponse.ResponseCode != HttpStatusCode.Accepted)
                {
                    // A failure still records a stage-one refund row, with the host's body or a
                    // fixed text as the reason.
                    MomoPayRefundTxnDetailsDbHelper.SaveMomoPayRefundTxnDetails(new MomoPayRefundTxnDetails()
                    {
                        MasterTransactionId = requestParameter.MasterTransactionId,
                        TransactionId = requestParameter.TransactionId,
                        MerchantRefId = requestParameter.Merchant.MerchantRefId,
                        TerminalNodeId = requestParameter.Terminal.NodeId,
                        Stage = (int)RefundTransactionStage.StageOne,
                        Status = (int)RefundTransactionStatus.Failed,
                        Reason = momoPayResponse?.ResponseStr ?? "Empty response for authorizing",
                        DateTime = DateTime.Now,
                        TransactionAmount = requestParameter.TransactionAmount,
                        TransactionDeliveryAmount = requestParameter.TransactionDeliveryAmount,
                        TransactionLogisticFees = requestParameter.TransactionLogisticFees
                    });
                    returnVal.Sucess = false;
                    // Message is null when the host sent no reply.
                    returnVal.Message = momoPayResponse?.ResponseStr;
                }
                else
                {
                    // The database record and the in-memory entry below share the reference GUID
                    // and auth_req_id; the record keeps the host's ref id, and the entry keeps its
                    // numeric id.
                    MomoPayCallBackRequestDBHelper.SaveMomoPayCallBackRequest(new MomoPayCallBackRequest()
                    {
                        IdGuid = requestReferenceId,
                        CallBackType = (int)CallBackType.GetRefundAccessToken,
                        CallBackStatus = (int)CallBackStatus.Pending,
                        MobileNumber = momoPayAccount.MomoPayMobileNumber,
                        TransactionId = requestParameter.TransactionId,
                        TransactionAmount = requestParameter.TransactionAmount,
                        TransactionDeliveryAmount = requestParameter.TransactionDeliveryAmount,
                        TransactionLogisticFees = requestParameter.TransactionLogisticFees,
                        HostRefId = host.HostRefId,
                        MerchantRefId = requestParameter.Merchant.MerchantRefId,
                        AuthReqId = resObj.auth_req_id,
                        TerminalNodeId = requestParameter.Terminal.NodeId,
                        MasterTransactionId = requestParameter.MasterTransactionId,
                        BaseURL = requestParameter.BaseURL
                    });
                    // The entry's RunTime is five minutes from now, equal to
                    // MoMoPayCallBackManager.ReRunDelay. A callback naming it by externalId or
                    // auth_req_id sets it to run at once.
                    MoMoPayCallBackManager.PendingRequests.TryAdd(requestReferenceId, new PendingRequest()
                    {
                        RunTime = DateTime.Now.AddMinutes(5.00),
                        CallBackType = (int)CallBackType.GetRefundAccessToken,
                        AuthReqId = resObj.auth_req_id,
                        MobileNumber = momoPayAccount.MomoPayMobileNumber,
                        HostId = host.HostID,
                        TransactionId = requestParameter.TransactionId,
                        TransactionAmount = requestParameter.TransactionAmount,
                        MerchantRefId = requestParameter.Merchant.MerchantRefId,
                        TerminalNodeId = requestParameter.Terminal.NodeId,
                        CallBackStatus = (int)CallBackStatus.Pending,
                        MasterTransactionId = requestParameter.MasterTransactionId,
                        TransactionDeliveryAmount = requestParameter.TransactionDeliveryAmount,
                        BaseURL = requestParameter.BaseURL,
                        TransactionLogisticFees  = requestParameter.TransactionLogisticFees
                    });
                    // Stage one is recorded as Processing, since its outcome is awaited through
                    // the pending entry.
                    MomoPayRefundTxnDetailsDbHelper.SaveMomoPayRefundTxnDetails(new MomoPayRefundTxnDetails()
                    {
                        MasterTransactionId = requestParameter.MasterTransactionId,
                        TransactionId = requestParameter.TransactionId,
                        MerchantRefId = requestParameter.Merchant.MerchantRefId,
                        TerminalNodeId = requestParameter.Terminal.NodeId,
                        Stage = (int)RefundTransactionStage.StageOne,
                        Status = (int)RefundTransactionStatus.Processing,
                        DateTime = DateTime.Now,
                        TransactionAmount = requestParameter.TransactionAmount,
                        TransactionDeliveryAmount = requestParameter.TransactionDeliveryAmount,
                        TransactionLogisticFees = requestParameter.TransactionLogisticFees
                    });
                    returnVal.Sucess = true;
                    returnVal.Message = momoPayResponse.ResponseStr;
                    // ReferenceId is set only on the Accepted path.
                    returnVal.ReferenceId = requestReferenceId.ToString();
                }

                InternalResponse = JsonConvert.SerializeObject(returnVal);

                SaveCommunicationLogsAndExceptionLogs(FillCommunicationLogObj(requestParameter), out currCommunicationlogId);
                return returnVal;
            }
            catch (Exception ex)
            {
                // Any exception, the validation ones above included, is added to the base's
                // exception set and logged with the response built so far, then rethrown
                // unchanged.
                ListExceptionDetails.Add(new ExceptionDetails(ex));
                InternalResponse = JsonConvert.SerializeObject(returnVal);
                SaveCommunicationLogsAndExceptionLogs(FillCommunicationLogObj(requestParameter), out currCommunicationlogId);
                throw;
            }
        }

        /// <summary>
        /// The null-conditional reads let logging work for a null request, or one without a
        /// merchant or terminal, which the catch path may pass.
        /// </summary>
        public override CommunicationLog FillCommunicationLogObj(T request)
        {
            return new CommunicationLog()
            {
                MerchantRefId = request?.Merchant?.MerchantRefId,
                TerminalNodeId = request?.Terminal?.NodeId,
                RequestDateTime = DateTime.Now.ToString(),
                TransactionLogId = request?.TransactionId,
            };
        }
    }
}
