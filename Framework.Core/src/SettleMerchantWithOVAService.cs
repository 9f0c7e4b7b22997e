/*
 * Settles a merchant's debt in one of two ways, chosen by comparing the debt with the merchant's
 * balance of unsettled transactions. If the debt is larger, the R2P background job is queued with
 * the request's fields. Otherwise a settled withdrawal of the debt is written at once. Either way
 * the request and response are serialized to JSON and logged through
 * SaveCommunicationLogsAndExceptionLogs.
 */
using System;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message.MTNRefund;
using Framework.Core.BackgroundJobs;
using Hangfire;
using Newtonsoft.Json;
using SOLRANEX.DBHelper;

namespace Framework.Core
{
    /// <summary>
    /// Settles a merchant's debt with OVA: out of the merchant's balance when it covers the debt,
    /// else by a request to pay from the merchant's MoMo account (the R2P background job).
    /// </summary>
    public class SettleMerchantWithOVAService : SOLRANEXOperationBase<SettleMerchantWithOVAReq, SettleMerchantWithOVARes>
    {
        public override SettleMerchantWithOVARes ExecuteOperation(SettleMerchantWithOVAReq request)
        {
            InternalRequest = JsonConvert.SerializeObject(request);
            // Only a debt strictly greater than the balance goes to the job. Equal values, such as
            // 4000 and 4000, are covered from the balance.
            if (request.MerchantDebt > request.MerchantBalance)
            {
                // Hangfire runs this later on a worker, so this method returns Success as soon as
                // the job is queued, not when it finishes. request.MasterTransactionId is passed
                // on as the request holds it.
                BackgroundJob.Enqueue<MomoPayR2PMerchantToOVA>(job => job.R2PMerchantToOVA(request.MerchantRefId, request.TerminalNodeId, request.MasterTransactionId, request.TransactionId,
                    request.MerchantBalance, request.MerchantDebt, request.MerchantTransferNonSettleRequests));
            }
            else
            {
                // The debt is stored as negative Amount and NetAmount, already settled. For
                // example, a debt of 4000 is written as -4000.
                AMSTransactionsDBHelper.SaveAMSTransaction(new AMSTransactions
                {
                    TxnId = request.TransactionId,
                    TransactionTypeId = (int)TransactionTypeEnum.Withdrawal,
                    Amount = -request.MerchantDebt,
                    NetAmount = -request.MerchantDebt,
                    MerchantRefID = request.MerchantRefId,
                    IsSettled = true,
                    IsWithdrawal = true,
                    CreateDateTime = DateTime.Now,
                    UpdateDateTime = DateTime.Now
                });
            }
            var response = new SettleMerchantWithOVARes { Success = SuccessEnum.Success };
            InternalResponse = JsonConvert.SerializeObject(response);
            // The log row is keyed to the merchant, the terminal and request.TransactionId. The
            // out value is discarded.
            SaveCommunicationLogsAndExceptionLogs(new CommunicationLog { RequestDateTime = DateTime.Now.ToString(), MerchantRefId = request.MerchantRefId, TerminalNodeId = request.TerminalNodeId, TransactionLogId = request.TransactionId }, out _);
            return response;
        }
    }
}
