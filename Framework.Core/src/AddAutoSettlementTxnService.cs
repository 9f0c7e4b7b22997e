/*
 * Records the settlement schedule, and any commission, for a transaction made through a non-master
 * MomoPay account, then logs the exchange. ExecuteOperation loads the merchant, its MomoPay
 * account and the group category code for the merchant's bank and category. From these it works
 * out a settlement date and saves an auto-settlement row. It serializes the response and writes a
 * communication log built by FillCommunicationLogObj. The returned response is a fresh R with no
 * fields set; on error the exception is added to the log before being rethrown.
 */
using Common.DbPropertyLayer;
using Common.Message.Framework.core;
using Common.Message.IntegrationMessages;
using Newtonsoft.Json;
using SOLRANEX.DBHelper;
using SOLRANEX.HostsCommunicatorEngine;
using System;

namespace Framework.Core
{
    public class AddAutoSettlementTxnService<T, R> : SOLRANEXOperationBase<T, R>
     where T : AddAutoSettlementTransactionServiceReq, new()
     where R : AddAutoSettlementTransactionServiceRes, new()
    {
        /// <summary>
        /// Receives the id of the log row written by SaveCommunicationLogsAndExceptionLogs; each
        /// call overwrites it.
        /// </summary>
        long currCommunicationLog = 0;
        public HostsCommunicator host { get; set; }
        public override R ExecuteOperation(T requestParameter)
        {
            R objResponse = new R();
            try
            {
                InternalRequest = JsonConvert.SerializeObject(requestParameter);
                var merchant = MerchantDBHelper.GetMerchant(requestParameter.MerchantRefId, false);
                var momoPayAccount = merchant.MomoPayAccountId.HasValue ? MomoPayAccountDbHelper.GetMomoPayAccount(merchant.MomoPayAccountId.Value) : null;
                // Nothing is saved unless the account exists, is not a master account and the
                // merchant has both a bank and a category; otherwise only the log is written.
                if (momoPayAccount != null && !momoPayAccount.IsMaster && merchant.BankId.HasValue && merchant.CategoryCodeId.HasValue)
                {
                    var groupCategoryCode = GroupCategoryCodeDbHelper.GetGroupByBankIdAndCategoryCodeId(merchant.BankId.Value, merchant.CategoryCodeId.Value);
                    // Settlement falls on now plus AutoSettlementDays, for example 3 gives three
                    // days ahead; a missing group, or a value of 0 or less, falls back to one day
                    // ahead.
                    var momoPayCashOutDate = groupCategoryCode != null ? groupCategoryCode.AutoSettlementDays <= 0 ? DateTime.Now.AddDays(1) : DateTime.Now.AddDays(groupCategoryCode.AutoSettlementDays) : DateTime.Now.AddDays(1);
                    MomoPayAutoSettelmentTransactions autoSettelmentTxns = new MomoPayAutoSettelmentTransactions()
                    {
                        CreationDate = DateTime.Now,
                        TransactionId = requestParameter.TransactionId,
                        SettelmentDate = momoPayCashOutDate,
                        Source = momoPayAccount.EnableMomoQRGenerator ? Common.Constants.Source.Momoqr : Common.Constants.Source.POA,
                    };
                    MomoPayAutoSettelmentTransactionsDbHelper.SaveAutoSettelmentTransactions(autoSettelmentTxns);
                    // A commission row is written only for a positive amount; zero or negative
                    // amounts are skipped.
                    if (requestParameter.MomoPayCommissionAmount > 0)
                    {
                        MomoPayTransactionCommissionDbHelper.SaveMomoPayTransactionCommission(new MomoPayTransactionCommission()
                        {
                            CommissionAmount = requestParameter.MomoPayCommissionAmount,
                            TransactionId = requestParameter.TransactionId
                        });
                    }
                }

                InternalResponse = JsonConvert.SerializeObject(objResponse);

                // Runs after InternalResponse is set so the log captures both request and response
                // JSON.
                SaveCommunicationLogsAndExceptionLogs(FillCommunicationLogObj(requestParameter),  out currCommunicationLog);
                return objResponse;
            }
            catch (Exception ex)
            {
                InternalResponse = JsonConvert.SerializeObject(objResponse);
                // The exception is recorded before logging so the same log call stores it, and it
                // is then rethrown so the caller sees the failure.
                ListExceptionDetails.Add(new ExceptionDetails(ex));
                SaveCommunicationLogsAndExceptionLogs(FillCommunicationLogObj(requestParameter), out currCommunicationLog);
                throw ex;
            }
        }
        /// <summary>
        /// Looks the merchant up again by reference id; if none is found, the terminal lookup uses
        /// id 0 and the log carries a null merchant id.
        /// </summary>
        public override CommunicationLog FillCommunicationLogObj(T request)
        {
            var merchant = MerchantDBHelper.GetMerchant(request.MerchantRefId, false);
            var terminal = TerminalDBHelper.GetOneDefaultTerminalByMerchantRefId(merchant?.MerchantRefId ?? 0);
            return new CommunicationLog()
            {
                MerchantRefId = merchant?.MerchantRefId,
                TerminalNodeId = terminal?.NodeId,
                RequestDateTime = DateTime.Now.ToString(),
                TransactionLogId = request.TransactionId,
            };
        }
    }
}
