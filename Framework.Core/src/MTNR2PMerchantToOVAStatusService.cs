/*
 * Handles one pending merchant-to-OVA callback by asking the MoMo host for its request-to-pay
 * status and booking the outcome. The callback record is loaded by the request Id and must be of
 * type MerchantToOVA and still Pending. If the host answer is anything but an OK, parseable
 * SUCCESSFUL status, the merchant's debt is weighed against unsettled balance to settle, re-run or
 * partially settle. On success the callback is completed, a bulk transaction is stored, each
 * linked transfer request is settled and Hangfire jobs move the money. The base-class
 * InternalRequest, ExternalRequest, ExternalResponse and InternalResponse properties collect the
 * payloads that SaveCommunicationLogsAndExceptionLogs writes.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message.CubeMessages;
using Common.Message.IntegrationMessages.MOMOPay;
using Common.Message.MoMoPayManagement;
using Common.Message.MTNRefund;
using Common.Message.QueryMessages;
using Framework.Definitions;
using Framework.Definitions.ReversalManagement;
using Hangfire;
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
    /// Generic operation constrained to the MTN refund status request and response types, so both
    /// can be created with new() and read through their base members.
    /// </summary>
    public class MTNR2PMerchantToOVAStatusService<T, R> : SOLRANEXOperationBase<T, R>
       where T : Common.Message.MTNRefund.MTNR2PMerchantToOVAStatusReq, new()
       where R : Common.Message.MTNRefund.MTNR2PMerchantToOVAStatusRes, new()
    {
        /// <summary>
        /// Receives the id produced by each SaveCommunicationLogsAndExceptionLogs call; every later
        /// save overwrites it.
        /// </summary>
        private long currCommunicationLogId;

        /// <summary>
        /// Returns a fresh R in every case; only the failure-settlement path sets Success
        /// explicitly before returning.
        /// </summary>
        public   override R ExecuteOperation(T requestParameter)
        {
            var responseObj = new R();
            // Created before the try block so the outer catch can still write a communication log
            // when any step fails.
            var communicationObj = new CommunicationLog()
            {
                RequestDateTime = DateTime.Now.ToString(),
                ServiceName = "MTNR2PMerchantToOVAStatusService",
                MerchantRefId = requestParameter.MerchantRefId,
                TerminalNodeId = requestParameter.TerminalNodeId
            };
            try
            {
                // InternalRequest is serialized before the null check, so a missing record is
                // logged as JSON null.
                var callBackRequest = MomoPayCallBackRequestDBHelper.GetMomoPayCallBackRequest(requestParameter.Id);
                InternalRequest = JsonConvert.SerializeObject(callBackRequest);
                // Any other type or status skips all processing and falls through to the final
                // return with an empty response and no communication log.
                if (callBackRequest is not null && callBackRequest.CallBackType == (long)CallBackType.MerchantToOVA && callBackRequest.CallBackStatus == (int)CallBackStatus.Pending)
                {
                    // GetValueOrDefault turns a missing merchant or terminal reference into 0 for
                    // the lookup.
                    var merchant = MerchantDBHelper.GetMerchant(callBackRequest.MerchantRefId.GetValueOrDefault());
                    var terminal = TerminalDBHelper.GetTerminal(callBackRequest.TerminalNodeId.GetValueOrDefault());

                    var transaction = TransactionDBHelper.GetTransaction(requestParameter.TransactionId);
                    // When no host is registered for HostId, nothing is sent and the method
                    // returns the empty response without saving a log.
                    var host = MWServer.Instance.HostsFactory.GetHost(requestParameter.HostId);
                    if (host != null)
                    {
                        // The callback request Id doubles as the reference id the host uses to
                        // look up the earlier request-to-pay, authenticated with the API user and
                        // password from the request.
                        var configurations = new MOMOPayConfigurations
                        {
                            TransactionType = MOMOPayConstants.MOMOPayTransactionType.GetR2PStatus,
                            RequestReferenceId = requestParameter.Id.ToString(),
                            MomoPayApiUser = requestParameter.MomoPayApiUser,
                            MomoPayApiPassword = requestParameter.MomoPayApiPassword
                        };
                        ExternalRequest = JsonConvert.SerializeObject(configurations);
                        // The configurations object carries everything for the GetR2PStatus call;
                        // the first argument is passed as null.
                        var hostResponse = host.SendMessage(null, configurations);
                        ExternalResponse = JsonConvert.SerializeObject(hostResponse);

                        MOMOPayExternalRes responseObject = null;
                        GetR2PStatusRes getR2PStatusRes = null;
                        if (hostResponse != null)
                        {
                            // A direct cast, so a host response of another type throws and is
                            // handled by the outer catch.
                            responseObject = (MOMOPayExternalRes)hostResponse;
                            if (responseObject is not null && !string.IsNullOrWhiteSpace(responseObject.ResponseStr))
                            {
                                getR2PStatusRes = JsonConvert.DeserializeObject<GetR2PStatusRes>(responseObject.ResponseStr);
                            }
                        }
                        // Shared audit row for both outcomes; only Status differs, and it is saved
                        // at one of the two SaveMomoPayRefundTxnDetails calls below.
                        var resTransaction = new MomoPayRefundTxnDetails()
                        {
                            DateTime = DateTime.Now,
                            MasterTransactionId = callBackRequest.MasterTransactionId,
                            MerchantRefId = callBackRequest.MerchantRefId.GetValueOrDefault(),
                            TerminalNodeId = callBackRequest.TerminalNodeId.GetValueOrDefault(),
                            Stage = (int)RefundTransactionStage.CheckR2PFromMerchant2OVA,
                            TransactionAmount = callBackRequest.TransactionAmount,
                            TransactionId = callBackRequest.TransactionId,
                            Reason = "Check R2P From Merchant To OVA"
                        };
                        // Any missing piece, a non-200 code or a status other than exactly
                        // "SUCCESSFUL" (for example "PENDING" or "FAILED") sends the request down
                        // the settlement path.
                        if (hostResponse is null || responseObject == null || responseObject.ResponseStr == null || responseObject.ResponseCode != HttpStatusCode.OK || getR2PStatusRes == null || getR2PStatusRes.status != "SUCCESSFUL")
                        {
                            var holdRefundRequests = MomoPayHoldRefundRequestDbHelper.GetByMerchantRefIdAndStatus(callBackRequest.MerchantRefId.GetValueOrDefault(), RefundRequestStatus.Pending);
                            // Total debt is the incoming debt plus every pending held refund, e.g.
                            // 500 + (200 + 300) = 1000.
                            var merchantDebt = requestParameter.MerchantDebt + holdRefundRequests.Sum(r => r.RefundTransactionAmount);
                            var notSettledTransactions = MomoPayTransferAfterDeliveryStatusDbHelper.GetMerchantInitialNotSettleTransactions(callBackRequest.MerchantRefId.GetValueOrDefault());
                            // Balance stays 0 when there are no initial unsettled transactions;
                            // otherwise it is the sum of their NetAmount.
                            long merchantBalance = 0;
                            if (notSettledTransactions?.Any() == true)
                            {
                                merchantBalance = notSettledTransactions.Sum(t => t.NetAmount);
                            }

                            // With debt 1000 and balance 1200 the balance covers everything, so
                            // the callback is failed and the debt is settled directly from
                            // balance.
                            if (merchantBalance > merchantDebt)
                            {
                                callBackRequest.CallBackStatus = (int)CallBackStatus.Failed;
                                callBackRequest.IsProcessing = false;
                                MomoPayCallBackRequestDBHelper.SaveMomoPayCallBackRequest(callBackRequest);
                                resTransaction.Status = (int)RefundTransactionStatus.SettledFromBalance;

                                // Each pending hold refund counted in merchantDebt is marked
                                // Completed because the settlement below covers it.
                                foreach (var holdRefundRequest in holdRefundRequests)
                                {
                                    holdRefundRequest.Status = RefundRequestStatus.Completed;
                                    MomoPayHoldRefundRequestDbHelper.SaveMomoPayHoldRefundRequest(holdRefundRequest);
                                }
                                foreach (var notSettledTransaction in notSettledTransactions)
                                {
                                    // Releases each unsettled transaction from its hold so the
                                    // settlement service can consume it.
                                    notSettledTransaction.HoldRequestRefId = null;
                                    notSettledTransaction.HoldReason = null;
                                    MomoPayTransferAfterDeliveryStatusDbHelper.SaveMomoPayTransfetAfterDeliveryStatus(notSettledTransaction);
                                }

                                // Runs the settlement synchronously inside this call; merchant and
                                // terminal from the lookups above are dereferenced here.
                                new SettleMerchantWithOVAService().ExecuteOperation(new SettleMerchantWithOVAReq()
                                {
                                    MerchantBalance = merchantBalance,
                                    MerchantDebt = merchantDebt,
                                    MasterTransactionId = callBackRequest.MasterTransactionId,
                                    MerchantRefId = merchant.MerchantRefId,
                                    TerminalNodeId = terminal.NodeId,
                                    TransactionId = callBackRequest.TransactionId.GetValueOrDefault(),
                                    BankId = merchant.BankId.GetValueOrDefault(),
                                    MerchantTransferNonSettleRequests = notSettledTransactions
                                });
                            }
                            else
                            {
                                // Exact match means the shortfall is only this callback's amount,
                                // e.g. debt 1000, balance 400, amount 600: the callback goes back
                                // to Pending and is queued to run GetR2PStatus again.
                                if (merchantDebt - merchantBalance == callBackRequest.TransactionAmount)
                                {
                                    callBackRequest.CallBackStatus = (int)CallBackStatus.Pending;
                                    // IsProcessing is cleared so the re-run is not seen as still
                                    // in progress.
                                    callBackRequest.IsProcessing = false;
                                    MomoPayCallBackRequestDBHelper.SaveMomoPayCallBackRequest(callBackRequest);
                                    MoMoPayCallBackManager.ToReRunAgain(requestParameter.Id, MOMOPayConstants.MOMOPayTransactionType.GetR2PStatus);
                                    resTransaction.Status = (int)RefundTransactionStatus.Processing;
                                }
                                else
                                {
                                    // Any other shortfall, e.g. amount 500 against a gap of 600,
                                    // fails the callback and settles what the balance allows.
                                    callBackRequest.CallBackStatus = (int)CallBackStatus.Failed;
                                    callBackRequest.IsProcessing = false;
                                    MomoPayCallBackRequestDBHelper.SaveMomoPayCallBackRequest(callBackRequest);
                                    new SettleMerchantWithOVAService().ExecuteOperation(new SettleMerchantWithOVAReq()
                                    {
                                        MerchantBalance = merchantBalance,
                                        MerchantDebt = merchantDebt + callBackRequest.MerchantDebt.GetValueOrDefault(),
                                        MasterTransactionId = callBackRequest.MasterTransactionId,
                                        MerchantRefId = merchant.MerchantRefId,
                                        TerminalNodeId = terminal.NodeId,
                                        TransactionId = callBackRequest.TransactionId.GetValueOrDefault(),
                                        BankId = merchant.BankId.GetValueOrDefault(),
                                        MerchantTransferNonSettleRequests = notSettledTransactions
                                    });
                                    resTransaction.Status = (int)RefundTransactionStatus.PartiallySettled;
                                }
                            }
                            // One save covers all three settlement outcomes with the Status chosen
                            // above.
                            MomoPayRefundTxnDetailsDbHelper.SaveMomoPayRefundTxnDetails(resTransaction);
                            // Success here means the outcome was booked, not that the
                            // request-to-pay itself succeeded.
                            responseObj.Success = SuccessEnum.Success;

                            InternalResponse = JsonConvert.SerializeObject(responseObj);
                            // Logs and returns early so none of the success-path bookings run.
                            SaveCommunicationLogsAndExceptionLogs(communicationObj, out currCommunicationLogId);
                            return responseObj;
                        }

                        // Reached only when the host confirmed a SUCCESSFUL request-to-pay.
                        resTransaction.Status = (int)RefundTransactionStatus.Successful;
                        MomoPayRefundTxnDetailsDbHelper.SaveMomoPayRefundTxnDetails(resTransaction);

                        // The adapter is chosen by the host's message type and format and maps the
                        // raw host response into an ExecuteTransactionRes.
                        var messageAdapter = MessagesAdapter.CreateAdapter(host.MessageType, host.MessageFormat);

                        var responseMessageObj = new ExecuteTransactionRes();
                        messageAdapter.ConvertFromExternalResponse(hostResponse, responseMessageObj);
                        // Completed with the raw host response stored, so this callback is no
                        // longer picked up as Pending.
                        callBackRequest.CallBackStatus = (int)CallBackStatus.Completed;
                        callBackRequest.IsProcessing = false;
                        callBackRequest.ResponseStr = responseObject?.ResponseStr;
                        MomoPayCallBackRequestDBHelper.SaveMomoPayCallBackRequest(callBackRequest);
                        // TryRemove leaves the in-memory pending map unchanged when the id is
                        // already absent.
                        MoMoPayCallBackManager.PendingRequests.TryRemove(requestParameter.Id, out _);

                        InternalResponse = JsonConvert.SerializeObject(responseObj);

                        // Currency and URN come from the transaction loaded by
                        // requestParameter.TransactionId; the callback amount is used as the bulk
                        // amount.
                        var bulkTransaction = MomoPayShared.StoreTransaction(merchant, terminal, callBackRequest.TransactionAmount, transaction.CurrencyId.GetValueOrDefault(), transaction.URN, host);
                        MomoPayShared.StoreAMSTransaction(merchant, terminal, bulkTransaction, callBackRequest.TransactionAmount, bulkTransaction.Amount.GetValueOrDefault());

                        // Hangfire serializes the status response and bulk transaction as job
                        // arguments, so the job works on copies taken now.
                        BackgroundJob.Enqueue(() => MomoPayShared.SettleBulkTransaction(getR2PStatusRes, bulkTransaction));

                        // Transfer requests for this merchant that are linked to this callback
                        // request id.
                        var merchantTransferRequests = MomoPayTransferAfterDeliveryStatusDbHelper.solranex_GetTransferRequests((long)callBackRequest.MerchantRefId, null, requestParameter.Id);

                        foreach (var merchantTransferRequest in merchantTransferRequests)
                        {

                            // Each original AMS entry is marked settled and balanced by a
                            // reversing withdrawal entry.
                            var transactionAMS = AMSTransactionsDBHelper.GetAMSTransactionByTxnId(merchantTransferRequest.TransactionId);
                            transactionAMS.IsSettled = true;
                            AMSTransactionsDBHelper.SaveAMSTransaction(transactionAMS);
                            // Amounts are negated, e.g. Amount 1000 and NetAmount 970 become -1000
                            // and -970, tagged with the host's financial transaction id.
                            var withdrawalAmsTransaction = new AMSTransactions()
                            {
                                TxnId = transactionAMS.TxnId,
                                TransactionTypeId = (int)TransactionTypeEnum.Withdrawal,
                                Amount = (transactionAMS.Amount * -1),
                                CRDRType = 0,
                                MDRCalcValue = 0,
                                ConvFees = 0,
                                Tips = 0,
                                AcqFees = 0,
                                NetAmount = (transactionAMS.NetAmount * -1),
                                CreateDateTime = DateTime.Now,
                                UpdateDateTime = DateTime.Now,
                                ConsumerAmount = 0,
                                MerchantRefID = transactionAMS.MerchantRefID,
                                IsSettled = true,
                                IsWithdrawal = true,
                                IsSuspect = false,
                                ExternalReferenceId = getR2PStatusRes?.financialTransactionId
                            };
                            AMSTransactionsDBHelper.SaveAMSTransaction(withdrawalAmsTransaction);
                            // The transfer request is closed as settled and linked to the bulk
                            // transaction created above.
                            merchantTransferRequest.HoldReason = (int)MomoPayNonSettlementHoldReason.Other;
                            merchantTransferRequest.IsSettled = true;
                            merchantTransferRequest.SettlementTransactionId = bulkTransaction.ID;
                            MomoPayTransferAfterDeliveryStatusDbHelper.SaveMomoPayTransfetAfterDeliveryStatus(merchantTransferRequest);

                            // The matching settlement-after-delivery record is marked settled
                            // before the payout jobs are queued.
                            MomoPaySettelmentAfterDelivery merchantReq = MomoPaySettelmentAfterDeliveryDbHelper.GetByTxnIdAndMerchantRefId(merchantTransferRequest.TransactionId, merchantTransferRequest.MerchantRefId);
                            merchantReq.IsSettled = true;
                            MomoPaySettelmentAfterDeliveryDbHelper.SaveMomoPaySettelmentAfterDelivery(merchantReq);

                            try
                            {
                                // Only the unrefunded part is transferred, e.g. delivery 800 minus
                                // refunded 100 gives 700; missing logistic fees count as 0.
                                var deliveryAmount = merchantReq.DeliveryAmount - merchantTransferRequest.RefundDeliveryAmount;
                                BackgroundJob.Enqueue(() => MomoPayShared.TransferDeliveryAmount(merchantReq, host.HostID, deliveryAmount));
                                var logisticAmount = merchantReq.LogisticFeesAmount.GetValueOrDefault() - merchantTransferRequest.RefundedLogisticFees;
                                BackgroundJob.Enqueue(() => MomoPayShared.TransferLogisticFees(merchantReq, host.HostID, logisticAmount));

                                // Commission is queued only when the bank's commission merchant
                                // has an account allowing it; a missing merchant looks up account
                                // id 0.
                                var bankMerchant = MerchantDBHelper.GetBankCommissionMerchant(host.BankId.GetValueOrDefault());
                                MomoPayAccount momoPayAccount = MomoPayAccountDbHelper.GetMomoPayAccount(bankMerchant?.MomoPayAccountId ?? 0);
                                if (momoPayAccount?.AllowTransferCommissionAmount == true)
                                {
                                    BackgroundJob.Enqueue(() => MomoPayShared.TransferCommissionAmount(merchantReq, host.HostID));
                                }
                                // Looked up by requestParameter.TransactionId, so every loop
                                // iteration updates the same status record.
                                var merchantTransferStatus = MomoPayTransferAfterDeliveryStatusDbHelper.GetByTxnId(requestParameter.TransactionId);
                                merchantTransferStatus.SettlementTransactionId = bulkTransaction.ID;
                                merchantTransferStatus.HoldRequestRefId = requestParameter.Id;
                                MomoPayTransferAfterDeliveryStatusDbHelper.SaveMomoPayTransfetAfterDeliveryStatus(merchantTransferStatus);
                                InternalResponse = JsonConvert.SerializeObject(responseObj);
                            }
                            catch (Exception exc)
                            {
                                // Logged with a separate log object, then rethrown so the outer
                                // catch adds the exception again and saves communicationObj.
                                ListExceptionDetails.Add(new ExceptionDetails(exc));
                                InternalResponse = JsonConvert.SerializeObject(responseObj);

                                var exceptionLog = FillCommunicationLogObj(requestParameter);
                                SaveCommunicationLogsAndExceptionLogs(exceptionLog, out currCommunicationLogId);
                                throw;
                            }
                            InternalResponse = JsonConvert.SerializeObject(responseObj);
                        }
                        // Remaining Pending or Exceptioned callbacks of either transfer type for
                        // this merchant.
                        var momoPayRequest = MomoPayCallBackRequestDBHelper
                    .GetCallBackRequestByMerchantRefId(merchant.MerchantRefId)
                    .Where(x => x.CallBackType == (long)CallBackType.InitiateTransferToMerchant
                    || x.CallBackType == (long)CallBackType.MerchantToOVA)
                    .Where(x => x.CallBackStatus == (int)CallBackStatus.Pending
                    || x.CallBackStatus == (int)CallBackStatus.Exceptioned);
                        // The merchant balance check runs only once no such callbacks are left,
                        // passing 0 as the last argument.
                        if (momoPayRequest is null || !momoPayRequest.Any())
                        {
                            MomoPayShared.CheckMerchantBalance(merchant.MerchantRefId, terminal.NodeId,
                        transaction.ID, merchant.BankId, 0);
                        }

                        InternalResponse = JsonConvert.SerializeObject(responseObj);
                        // The success path is logged here; the response R is returned without
                        // Success being set.
                        SaveCommunicationLogsAndExceptionLogs(communicationObj, out currCommunicationLogId);
                    }
                    return responseObj;

                }
            }
            catch(Exception exc)
            {
                // Records the exception on communicationObj's log before rethrowing to the caller.
                ListExceptionDetails.Add(new ExceptionDetails(exc));
                SaveCommunicationLogsAndExceptionLogs(communicationObj, out currCommunicationLogId);

                throw;
            }
            // Reached only when the callback record is missing or not a Pending MerchantToOVA
            // request.
            return responseObj;
        }
    }
}
