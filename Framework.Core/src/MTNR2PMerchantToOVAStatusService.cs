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
    public class MTNR2PMerchantToOVAStatusService<T, R> : SOLRANEXOperationBase<T, R>
       where T : Common.Message.MTNRefund.MTNR2PMerchantToOVAStatusReq, new()
       where R : Common.Message.MTNRefund.MTNR2PMerchantToOVAStatusRes, new()
    {
        private long currCommunicationLogId;

        public   override R ExecuteOperation(T requestParameter)
        {
            var responseObj = new R();
            var communicationObj = new CommunicationLog()
            {
                RequestDateTime = DateTime.Now.ToString(),
                ServiceName = "MTNR2PMerchantToOVAStatusService",
                MerchantRefId = int.Parse(requestParameter.MerchantRefId.ToString()),
                TerminalNodeId = int.Parse(requestParameter.TerminalNodeId.ToString())
            };
            try
            {
                var MomoPayCallBackRequest = MomoPayCallBackRequestDBHelper.GetMomoPayCallBackRequest(requestParameter.Id);
                InternalRequest = JsonConvert.SerializeObject(MomoPayCallBackRequest);
                if (MomoPayCallBackRequest is not null && MomoPayCallBackRequest.CallBackType == (short)CallBackType.MerchantToOVA && MomoPayCallBackRequest.CallBackStatus == (short)CallBackStatus.Pending)
                {
                    var merchant = MerchantDBHelper.GetMerchant(MomoPayCallBackRequest.MerchantRefId.GetValueOrDefault());
                    var terminal = TerminalDBHelper.GetTerminal(int.Parse(MomoPayCallBackRequest.TerminalNodeId.GetValueOrDefault().ToString()));

                    var transaction = TransactionDBHelper.GetTransaction(requestParameter.TransactionId);
                    var host = MWServer.Instance.HostsFactory.GetHost(requestParameter.HostId);
                    if (host != null)
                    {
                        var configurations = new MOMOPayConfigurations
                        {
                            TransactionType = MOMOPayConstants.MOMOPayTransactionType.GetR2PStatus,
                            RequestReferenceId = requestParameter.Id.ToString(),
                            MomoPayApiUser = requestParameter.MomoPayApiUser,
                            MomoPayApiPassword = requestParameter.MomoPayApiPassword
                        };
                        ExternalRequest = JsonConvert.SerializeObject(configurations);
                        var adapter = host.SendMessage(null, configurations);
                        ExternalResponse = JsonConvert.SerializeObject(adapter);

                        MOMOPayExternalRes responseObject = null;
                        GetR2PStatusRes getR2PStatusRes = null;
                        if (adapter != null)
                        {
                            responseObject = (MOMOPayExternalRes)adapter;
                            if (responseObject is not null && !string.IsNullOrWhiteSpace(responseObject.ResponseStr))
                            {
                                getR2PStatusRes = JsonConvert.DeserializeObject<GetR2PStatusRes>(responseObject.ResponseStr);
                            }
                        }
                        var resTransaction = new MomoPayRefundTxnDetails()
                        {
                            DateTime = DateTime.Now,
                            MasterTransactionId = MomoPayCallBackRequest.MasterTransactionId,
                            MerchantRefId = MomoPayCallBackRequest.MerchantRefId.GetValueOrDefault(),
                            TerminalNodeId = MomoPayCallBackRequest.TerminalNodeId.GetValueOrDefault(),
                            Stage = (int)RefundTransactionStage.CheckR2PFromMerchant2OVA,
                            TransactionAmount = MomoPayCallBackRequest.TransactionAmount,
                            TransactionId = MomoPayCallBackRequest.TransactionId,
                            Reason = "Check R2P From Merchant To OVA"
                        };
                        if (adapter is null || responseObject == null || responseObject.ResponseStr == null || responseObject.ResponseCode != HttpStatusCode.OK || getR2PStatusRes == null || getR2PStatusRes.status != "SUCCESSFUL")
                        {
                            var holdRefundRequests = MomoPayHoldRefundRequestDbHelper.GetByMerchantRefIdAndStatus(MomoPayCallBackRequest.MerchantRefId.GetValueOrDefault(), RefundRequestStatus.Pending);
                            var merchantDebt = requestParameter.MerchantDebt + holdRefundRequests.Sum(r => r.RefundTransactionAmount);
                            var notSettledTransactions = MomoPayTransferAfterDeliveryStatusDbHelper.GetMerchantInitialNotSettleTransactions(MomoPayCallBackRequest.MerchantRefId.GetValueOrDefault());
                            long merchantBalance = 0;
                            if (notSettledTransactions?.Any() == true)
                            {
                                merchantBalance = notSettledTransactions.Sum(t => t.NetAmount);
                            }

                            if (merchantBalance > merchantDebt)
                            {
                                MomoPayCallBackRequest.CallBackStatus = (short)CallBackStatus.Failed;
                                MomoPayCallBackRequest.IsProcessing = false;
                                MomoPayCallBackRequestDBHelper.SaveMomoPayCallBackRequest(MomoPayCallBackRequest);
                                resTransaction.Status = (short)RefundTransactionStatus.SettledFromBalance;

                                foreach (var holdRefundRequest in holdRefundRequests)
                                {
                                    holdRefundRequest.Status = RefundRequestStatus.Completed;
                                    MomoPayHoldRefundRequestDbHelper.SaveMomoPayHoldRefundRequest(holdRefundRequest);
                                }
                                foreach (var notSettledTransaction in notSettledTransactions)
                                {
                                    notSettledTransaction.HoldRequestRefId = null;
                                    notSettledTransaction.HoldReason = null;
                                    _ = MomoPayTransferAfterDeliveryStatusDbHelper.SaveMomoPayTransfetAfterDeliveryStatus(notSettledTransaction);
                                }

                                _ = new SettleMerchantWithOVAService().ExecuteOperation(new SettleMerchantWithOVAReq()
                                {
                                    MerchantBalance = merchantBalance,
                                    MerchantDebt = merchantDebt,
                                    MasterTransactionId = MomoPayCallBackRequest.MasterTransactionId,
                                    MerchantRefId = merchant.MerchantRefId,
                                    TerminalNodeId = terminal.NodeId,
                                    TransactionId = MomoPayCallBackRequest.TransactionId.GetValueOrDefault(),
                                    BankId = merchant.BankId.GetValueOrDefault(),
                                    MerchantTransferNonSettleRequests = notSettledTransactions
                                });
                            }
                            else
                            {
                                if (merchantDebt - merchantBalance == MomoPayCallBackRequest.TransactionAmount)
                                {
                                    MomoPayCallBackRequest.CallBackStatus = (short)CallBackStatus.Pending;
                                    MomoPayCallBackRequest.IsProcessing = false;
                                    MomoPayCallBackRequestDBHelper.SaveMomoPayCallBackRequest(MomoPayCallBackRequest);
                                    MoMoPayCallBackManager.ToReRunAgain(requestParameter.Id, MOMOPayConstants.MOMOPayTransactionType.GetR2PStatus);
                                    resTransaction.Status = (short)RefundTransactionStatus.Processing;
                                }
                                else
                                {
                                    MomoPayCallBackRequest.CallBackStatus = (short)CallBackStatus.Failed;
                                    MomoPayCallBackRequest.IsProcessing = false;
                                    MomoPayCallBackRequestDBHelper.SaveMomoPayCallBackRequest(MomoPayCallBackRequest);
                                    _ = new SettleMerchantWithOVAService().ExecuteOperation(new SettleMerchantWithOVAReq()
                                    {
                                        MerchantBalance = merchantBalance,
                                        MerchantDebt = merchantDebt + MomoPayCallBackRequest.MerchantDebt.GetValueOrDefault(),
                                        MasterTransactionId = MomoPayCallBackRequest.MasterTransactionId,
                                        MerchantRefId = merchant.MerchantRefId,
                                        TerminalNodeId = terminal.NodeId,
                                        TransactionId = MomoPayCallBackRequest.TransactionId.GetValueOrDefault(),
                                        BankId = merchant.BankId.GetValueOrDefault(),
                                        MerchantTransferNonSettleRequests = notSettledTransactions
                                    });
                                    resTransaction.Status = (short)RefundTransactionStatus.PartiallySettled;
                                }
                            }
                            MomoPayRefundTxnDetailsDbHelper.SaveMomoPayRefundTxnDetails(resTransaction);
                            responseObj.Success = SuccessEnum.Success;

                            InternalResponse = JsonConvert.SerializeObject(responseObj);
                            SaveCommunicationLogsAndExceptionLogs(communicationObj, out currCommunicationLogId);
                            return responseObj;
                        }

                        resTransaction.Status = (short)RefundTransactionStatus.Successful;
                        MomoPayRefundTxnDetailsDbHelper.SaveMomoPayRefundTxnDetails(resTransaction);

                        var messageAdapter = MessagesAdapter.CreateAdapter(host.MessageType, host.MessageFormat);

                        var responseMessageObj = new ExecuteTransactionRes();
                        messageAdapter.ConvertFromExternalResponse(adapter, responseMessageObj);
                        MomoPayCallBackRequest.CallBackStatus = (short)CallBackStatus.Completed;
                        MomoPayCallBackRequest.IsProcessing = false;
                        MomoPayCallBackRequest.ResponseStr = responseObject?.ResponseStr;
                        MomoPayCallBackRequestDBHelper.SaveMomoPayCallBackRequest(MomoPayCallBackRequest);
                        _ = MoMoPayCallBackManager.PendingRequests.TryRemove(requestParameter.Id, out PendingRequest value);

                        InternalResponse = JsonConvert.SerializeObject(responseObj);

                        var bulkTransaction = MomoPayShared.StoreTransaction(merchant, terminal, MomoPayCallBackRequest.TransactionAmount, transaction.CurrencyId.GetValueOrDefault(), transaction.URN, host);
                        _ = MomoPayShared.StoreAMSTransaction(merchant, terminal, bulkTransaction, MomoPayCallBackRequest.TransactionAmount, bulkTransaction.Amount.GetValueOrDefault());

                        _ = BackgroundJob.Enqueue(() => MomoPayShared.SettleBulkTransaction(getR2PStatusRes, bulkTransaction));

                        var merchantRefId1 = MomoPayCallBackRequest.MerchantRefId;
                        var merchantRefId2 = requestParameter.Id;
                        var merchantTransferRequests1 = MomoPayTransferAfterDeliveryStatusDbHelper.solranex_GetTransferRequests(long.Parse(merchantRefId1.ToString()), null, merchantRefId2);

                        foreach (var merchantTransferRequest1 in merchantTransferRequests1)
                        {

                            var transactionAMS = AMSTransactionsDBHelper.GetAMSTransactionByTxnId(merchantTransferRequest1.TransactionId);
                            transactionAMS.IsSettled = true;
                            _ = AMSTransactionsDBHelper.SaveAMSTransaction(transactionAMS);
                            var refundedTransation = new AMSTransactions()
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
                                MerchantRefID = transactionAMS?.MerchantRefID,
                                IsSettled = true,
                                IsWithdrawal = true,
                                IsSuspect = false,
                                ExternalReferenceId = getR2PStatusRes?.financialTransactionId
                            };
                            _ = AMSTransactionsDBHelper.SaveAMSTransaction(refundedTransation);
                            merchantTransferRequest1.HoldReason = (int)MomoPayNonSettlementHoldReason.Other;
                            merchantTransferRequest1.IsSettled = true;
                            merchantTransferRequest1.SettlementTransactionId = bulkTransaction.ID;
                            _ = MomoPayTransferAfterDeliveryStatusDbHelper.SaveMomoPayTransfetAfterDeliveryStatus(merchantTransferRequest1);

                            MomoPaySettelmentAfterDelivery merchantReq = MomoPaySettelmentAfterDeliveryDbHelper.GetByTxnIdAndMerchantRefId(merchantTransferRequest1.TransactionId, merchantTransferRequest1.MerchantRefId);
                            merchantReq.IsSettled = true;
                            _ = MomoPaySettelmentAfterDeliveryDbHelper.SaveMomoPaySettelmentAfterDelivery(merchantReq);

                            try
                            {
                                var deliveryAmount = merchantReq.DeliveryAmount - merchantTransferRequest1.RefundDeliveryAmount;
                                _ = BackgroundJob.Enqueue(() => MomoPayShared.TransferDeliveryAmount(merchantReq, host.HostID, deliveryAmount));
                                var logisticAmount = merchantReq.LogisticFeesAmount.GetValueOrDefault() - merchantTransferRequest1.RefundedLogisticFees;
                                _ = BackgroundJob.Enqueue(() => MomoPayShared.TransferLogisticFees(merchantReq, host.HostID, logisticAmount));

                                var bankMerchant = MerchantDBHelper.GetBankCommissionMerchant(host.BankId.GetValueOrDefault());
                                MomoPayAccount momoPayAccount = MomoPayAccountDbHelper.GetMomoPayAccount(bankMerchant?.MomoPayAccountId ?? 0);
                                if (momoPayAccount?.AllowTransferCommissionAmount == true)
                                {
                                    _ = BackgroundJob.Enqueue(() => MomoPayShared.TransferCommissionAmount(merchantReq, host.HostID));
                                }
                                var merchantTransferStatus = MomoPayTransferAfterDeliveryStatusDbHelper.GetByTxnId(requestParameter.TransactionId);
                                merchantTransferStatus.SettlementTransactionId = bulkTransaction.ID;
                                merchantTransferStatus.HoldRequestRefId = requestParameter.Id;
                                _ = MomoPayTransferAfterDeliveryStatusDbHelper.SaveMomoPayTransfetAfterDeliveryStatus(merchantTransferStatus);
                                InternalResponse = JsonConvert.SerializeObject(responseObj);
                            }
                            catch (Exception exc)
                            {
                                _ = ListExceptionDetails.Add(new ExceptionDetails(exc));
                                InternalResponse = JsonConvert.SerializeObject(responseObj);

                                var exceptionLog = FillCommunicationLogObj(requestParameter);
                                SaveCommunicationLogsAndExceptionLogs(exceptionLog, out currCommunicationLogId);
                                throw;
                            }
                            InternalResponse = JsonConvert.SerializeObject(responseObj);
                        }
                        var momoPayRequest = MomoPayCallBackRequestDBHelper
                    .GetCallBackRequestByMerchantRefId(merchant.MerchantRefId)
                    .Where(x => x.CallBackType == (short)CallBackType.InitiateTransferToMerchant
                    || x.CallBackType == (short)CallBackType.MerchantToOVA)
                    .Where(x => x.CallBackStatus == (short)CallBackStatus.Pending
                    || x.CallBackStatus == (short)CallBackStatus.Exceptioned);
                        if (momoPayRequest is null || !momoPayRequest.Any())
                        {
                            MomoPayShared.CheckMerchantBalance(merchant.MerchantRefId, terminal.NodeId,
                        transaction.ID, merchant.BankId, 0);
                        }

                        InternalResponse = JsonConvert.SerializeObject(responseObj);
                        SaveCommunicationLogsAndExceptionLogs(communicationObj, out currCommunicationLogId);
                    }
                    return responseObj;

                }
            }
            catch(Exception exc)
            {
                _ = ListExceptionDetails.Add(new ExceptionDetails(exc));
                SaveCommunicationLogsAndExceptionLogs(communicationObj, out currCommunicationLogId);

                throw;
            }
            return responseObj;
        }
    }
}
