/*
 * Asks a MoMo Pay host whether a pending transfer from the OVA to a merchant has completed, then
 * fails, retries or settles it based on the reply. ExecuteOperation loads the stored callback by
 * ReferenceId and acts only when it is a pending InitiateTransferToMerchant callback whose host is
 * in the server's host list. A SUCCESSFUL reply completes the callback, stores a bulk transaction,
 * settles each linked transfer with an offsetting withdrawal AMS entry and queues Hangfire jobs
 * for settlement and payouts. Each return and the catch block save the communication log first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Framework.Core;
using Framework.Definitions.Transform;
using Common.Exceptions;
using Newtonsoft.Json;
using SOLRANEX.HostsCommunicatorEngine;
using Common.Constants;
using Common.Constants.UserRoleWithMessage;
using Framework.Definitions;
using Common.DbPropertyLayer;
using Common.Message.IntegrationMessages.MOMOPay;
using SOLRANEX.DBHelper;
using Hangfire;
using Common.Message.MoMoPayManagement;

namespace Framework.Core
{
    /// <summary>
    /// T and R need parameterless constructors because the response starts as new R() and is
    /// returned as-is when the callback or host is not found.
    /// </summary>
    public class CheckTransferFromOVAToMerchantService<T, R> : SOLRANEXOperationBase<T, R>
        where T : ChkTransferFromOVAToMerchantReq, new()
        where R : ChkTransferFromOVAToMerchantRes, new()
    {
        /// <summary>
        /// Static, so all instances share it and each SaveCommunicationLogsAndExceptionLogs call
        /// overwrites it with the id of the log just saved.
        /// </summary>
        private static long currCommunicationLogId;

        /// <summary>
        /// Assigned on each run that gets past the callback check; the enqueued jobs take
        /// host.HostID as an argument when they are enqueued.
        /// </summary>
        public HostsCommunicator host { get; set; }
        public override R ExecuteOperation(T requestParameter)
        {
            var response = new R();
            CommunicationLog commLog = new CommunicationLog { RequestDateTime = DateTime.Now.ToString(), ServiceName = "CheckTransferFromOVAToMerchantService", MerchantRefId = requestParameter.MerchantRefId, TerminalNodeId = requestParameter.TerminalNodeId };
            try
            {
                // Captured before any lookup so the log holds the request even when a later step
                // throws.
                InternalRequest = JsonConvert.SerializeObject(requestParameter);
                
                var callBackRequest = MomoPayCallBackRequestDBHelper.GetMomoPayCallBackRequest(requestParameter.ReferenceId);

                // Any other callback state skips all work and returns the default response.
                if (callBackRequest != null && callBackRequest.CallBackType == (long)CallBackType.InitiateTransferToMerchant && callBackRequest.CallBackStatus == (int)CallBackStatus.Pending)
                {
                    // Uses the host the callback was created with; if no host has that HostRefId
                    // nothing is changed.
                    host = MWServer.Instance.HostsFactory.HostsList.FirstOrDefault(x => x.HostRefId == callBackRequest.HostRefId);

                    if (host != null)
                    {
                        var transferStatusRequest = new MOMOPayConfigurations
                        {
                            TransactionType = MOMOPayConstants.MOMOPayTransactionType.CheckTransferDetails,
                            RequestReferenceId = requestParameter.ReferenceId.ToString()
                        };

                        ExternalRequest = JsonConvert.SerializeObject(transferStatusRequest);
                        var result = host.SendMessage(null, transferStatusRequest);
                        ExternalResponse = JsonConvert.SerializeObject(result);
                        MOMOPayExternalRes hostResponse = null;
                        GetTransferStatusRes getTransferStatusRes = null;
                        if (result != null)
                        {
                            // A non-null result is cast directly, so a reply of any other type
                            // throws and is handled by the catch block.
                            hostResponse = (MOMOPayExternalRes)result;
                            if (hostResponse != null && !string.IsNullOrWhiteSpace(hostResponse.ResponseStr))
                            {
                                // A blank body leaves getTransferStatusRes null, which the next
                                // check treats as not successful.
                                getTransferStatusRes = JsonConvert.DeserializeObject<GetTransferStatusRes>(hostResponse.ResponseStr );
                            }
                        }

                        // Built before branching with Stage 10; each branch sets Status, and the
                        // success branch replaces TransactionId with the bulk transaction id.
                        MomoPayRefundTxnDetails refundTransaction = new MomoPayRefundTxnDetails
                        {
                            DateTime = DateTime.Now,
                            MasterTransactionId = callBackRequest.MasterTransactionId,
                            MerchantRefId = callBackRequest.MerchantRefId ?? 0,
                            TerminalNodeId = callBackRequest.TerminalNodeId ?? 0,
                            Stage = 10,
                            TransactionAmount = callBackRequest.TransactionAmount,
                            TransactionId = callBackRequest.TransactionId,
                            Reason = "Check Transfer From OVA To Merchant"
                        };

                        // A null TransactionId is looked up as 0; the result is only read on
                        // success, for CurrencyId and URN.
                        var transaction = TransactionDBHelper.GetTransaction(callBackRequest.TransactionId ?? 0);
                        // Success needs every condition: a non-null result and body, HTTP 200, and
                        // a status of exactly "SUCCESSFUL". For example, HTTP 200 with status
                        // "PENDING" enters this branch and is retried.
                        if( result == null || hostResponse == null || hostResponse.ResponseStr == null || hostResponse.ResponseCode != HttpStatusCode.OK || getTransferStatusRes == null || getTransferStatusRes.status != "SUCCESSFUL" )
                        {
                            callBackRequest.ResponseStr = hostResponse?.ResponseStr;
                            callBackRequest.IsProcessing = false;
                            // 500, 400 and 404 are final: the callback is marked Failed, dropped
                            // from the in-memory PendingRequests map so it is not checked again,
                            // and the refund record is saved as Failed.
                            if (hostResponse != null && (hostResponse.ResponseCode == HttpStatusCode.InternalServerError || hostResponse.ResponseCode == HttpStatusCode.BadRequest || hostResponse.ResponseCode == HttpStatusCode.NotFound))
                            {
                                callBackRequest.CallBackStatus = (int)CallBackStatus.Failed;
                                MomoPayCallBackRequestDBHelper.SaveMomoPayCallBackRequest(callBackRequest);
                                MoMoPayCallBackManager.PendingRequests.TryRemove(requestParameter.ReferenceId, out _);
                                refundTransaction.Status = (int)RefundTransactionStatus.Failed;
                                MomoPayRefundTxnDetailsDbHelper.SaveMomoPayRefundTxnDetails(refundTransaction);
                                response.Success = SuccessEnum.Failed;
                                InternalResponse = JsonConvert.SerializeObject(response);
                                SaveCommunicationLogsAndExceptionLogs(commLog, out currCommunicationLogId);
                                return response;
                            }
                            else
                            {
                                // All other outcomes, such as a null result, another status code
                                // or a non-successful status, reschedule the check, keep the
                                // callback Pending, save the refund as Processing and return
                                // PartialSucceeded.
                                MoMoPayCallBackManager.ToReRunAgain(requestParameter.ReferenceId, MOMOPayConstants.MOMOPayTransactionType.CheckTransferDetails);
                                
                                callBackRequest.CallBackStatus = (int)CallBackStatus.Pending;
                                MomoPayCallBackRequestDBHelper.SaveMomoPayCallBackRequest(callBackRequest);
                                refundTransaction.Status = (int)RefundTransactionStatus.Processing;
                                MomoPayRefundTxnDetailsDbHelper.SaveMomoPayRefundTxnDetails(refundTransaction);             
                                response.Success = SuccessEnum.PartialSucceeded;
                                InternalResponse = JsonConvert.SerializeObject(response);
                                SaveCommunicationLogsAndExceptionLogs(commLog, out currCommunicationLogId);
                                return response;
                            }
                        }
                        else
                        {
                            // The callback is saved as Completed before the settlement steps, so
                            // an exception further down still leaves it no longer pending.
                            callBackRequest.IsProcessing = false;
                            callBackRequest.CallBackStatus = (int)CallBackStatus.Completed;
                            callBackRequest.ResponseStr = hostResponse.ResponseStr;
                            MomoPayCallBackRequestDBHelper.SaveMomoPayCallBackRequest(callBackRequest);

                            var merchant = MerchantDBHelper.GetMerchant((long)callBackRequest.MerchantRefId, false);
                            var terminal = TerminalDBHelper.GetTerminal((int)callBackRequest.TerminalNodeId);

                            // The new transaction covers the full callback amount; its ID links
                            // the transfers, the master record and the refund record below.
                            Transaction bulkTransaction = MomoPayShared.StoreTransaction(merchant, terminal, callBackRequest.TransactionAmount, transaction.CurrencyId ?? 0, transaction.URN, host);
                            MomoPayShared.StoreAMSTransaction(merchant, terminal, bulkTransaction, callBackRequest.TransactionAmount, bulkTransaction.Amount ?? 0);
                            // Settlement runs later in Hangfire with the status reply and bulk
                            // transaction passed as job arguments.
                            BackgroundJob.Enqueue(() => MomoPayShared.SettleBulkTransaction(getTransferStatusRes, bulkTransaction));
                            long merchantRefId = (long)callBackRequest.MerchantRefId;
                            // Only transfers for this merchant tied to this ReferenceId are
                            // settled here.
                            var transferList = MomoPayTransferAfterDeliveryStatusDbHelper.solranex_GetTransferRequests(merchantRefId, null, requestParameter.ReferenceId);
                            
                            foreach(var transfer in transferList)
                            {
                                var amsTxn = AMSTransactionsDBHelper.GetAMSTransactionByTxnId(transfer.TransactionId);
                                // The original AMS entry is marked settled, then mirrored by a
                                // withdrawal with negated amounts, e.g. Amount 5000 gives -5000,
                                // so the pair nets to zero for the merchant.
                                amsTxn.IsSettled = true;
                                AMSTransactionsDBHelper.SaveAMSTransaction(amsTxn);
                                AMSTransactions withdrawalAmsTransaction = new AMSTransactions
                                {
                                    TxnId = amsTxn.TxnId,
                                    TransactionTypeId = (int)TransactionTypeEnum.Withdrawal,
                                    Amount = amsTxn.Amount * -1,
                                    CRDRType = 0,
                                    MDRCalcValue = 0,
                                    ConvFees = 0,
                                    Tips = 0,
                                    AcqFees = 0,
                                    NetAmount = amsTxn.NetAmount * -1,
                                    CreateDateTime = DateTime.Now,
                                    UpdateDateTime = DateTime.Now,
                                    ConsumerAmount = 0,

                                    MerchantRefID = amsTxn.MerchantRefID,
                                    IsSettled = true,
                                    IsWithdrawal = true,
                                    IsSuspect = false,
                                    ExternalReferenceId = getTransferStatusRes?.financialTransactionId
                                };

                                AMSTransactionsDBHelper.SaveAMSTransaction(withdrawalAmsTransaction);

                                transfer.HoldReason = (int)MomoPayNonSettlementHoldReason.Other;
                                transfer.IsSettled = true;
                                transfer.SettlementTransactionId = bulkTransaction.ID;
                                MomoPayTransferAfterDeliveryStatusDbHelper.SaveMomoPayTransfetAfterDeliveryStatus(transfer);

                                var merchantReq = MomoPaySettelmentAfterDeliveryDbHelper.GetByTxnIdAndMerchantRefId(transfer.TransactionId, transfer.MerchantRefId);

                                merchantReq.IsSettled = true;
                                MomoPaySettelmentAfterDeliveryDbHelper.SaveMomoPaySettelmentAfterDelivery(merchantReq);

                                // Pays the delivery amount minus what was already refunded, e.g.
                                // 3000 - 500 = 2500, fixed now and passed to the job.
                                long deliveryAmount = merchantReq.DeliveryAmount - transfer.RefundDeliveryAmount;
                                BackgroundJob.Enqueue(() => MomoPayShared.TransferDeliveryAmount(merchantReq, host.HostID, deliveryAmount));

                                // A null LogisticFeesAmount counts as 0; e.g. fees 1000 with 200
                                // refunded queues a transfer of 800.
                                long logisticAmount = merchantReq.LogisticFeesAmount.GetValueOrDefault() - transfer.RefundedLogisticFees;
                                BackgroundJob.Enqueue(() => MomoPayShared.TransferLogisticFees(merchantReq, host.HostID, logisticAmount));

                                // The commission job is queued only when the host's bank has a
                                // commission merchant whose MoMo Pay account allows it; a missing
                                // account counts as not allowed.
                                var merch = MerchantDBHelper.GetBankCommissionMerchant(host.BankId ?? 0);
                                if (merch != null )
                                {
                                    var comMerchantAccount = MomoPayAccountDbHelper.GetMomoPayAccount(merch.MomoPayAccountId ?? 0);
                                    if (comMerchantAccount?.AllowTransferCommissionAmount == true)
                                    {
                                        BackgroundJob.Enqueue(() => MomoPayShared.TransferCommissionAmount(merchantReq, host.HostID));
                                    }
                                }
                            }

                            // The master transfer record found by the request's TransactionId is
                            // tied to the bulk transaction and this reference.
                            var master = MomoPayTransferAfterDeliveryStatusDbHelper.GetByTxnId(requestParameter.TransactionId);                            

                            master.SettlementTransactionId = bulkTransaction.ID;
                            master.HoldRequestRefId       = requestParameter.ReferenceId;
                            MomoPayTransferAfterDeliveryStatusDbHelper.SaveMomoPayTransfetAfterDeliveryStatus(master);
                            refundTransaction.Status = (int)RefundTransactionStatus.Successful;
                            refundTransaction.TransactionId = bulkTransaction.ID;



                            MomoPayRefundTxnDetailsDbHelper.SaveMomoPayRefundTxnDetails(refundTransaction);               
                            response.Success = SuccessEnum.Success;
                            // Collects the merchant's transfer callbacks still Pending or
                            // Exceptioned; the current one was saved as Completed above, so it is
                            // not included.
                            var callbackList = MomoPayCallBackRequestDBHelper.GetCallBackRequestByMerchantRefId(merchant.MerchantRefId, null)
                                .Where(x => x.CallBackType == (long)CallBackType.InitiateTransferToMerchant || x.CallBackType == (long)CallBackType.MerchantToOVA)
                                .Where(x => x.CallBackStatus == (int)CallBackStatus.Pending || x.CallBackStatus == (int)CallBackStatus.Exceptioned);

                            // The merchant balance check runs only once no such callbacks remain
                            // open.
                            if (callbackList == null || !callbackList.Any())
                            {
                                MomoPayShared.CheckMerchantBalance(merchant.MerchantRefId, terminal.NodeId, bulkTransaction.ID, merchant.BankId);
                            }
                        }                    
                    }
                }
                // Also reached when the callback or host check fails, returning the untouched
                // response.
                InternalResponse = JsonConvert.SerializeObject(response);
                SaveCommunicationLogsAndExceptionLogs(commLog, out currCommunicationLogId);
                return response;
            }
            catch (Exception ex)
            {
                // The exception is added so it is saved with the communication log, then thrown
                // again to the caller.
                ListExceptionDetails.Add(new ExceptionDetails(ex));
               
                SaveCommunicationLogsAndExceptionLogs(commLog, out currCommunicationLogId);
                throw ex;
            }
        }
    }
}
