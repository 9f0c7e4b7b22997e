/*
 * Runs the money steps of a MoMo settlement. A bulk transaction is stored and credited to the
 * merchant's account, and is later marked settled with the MoMo financial transaction id. Amounts
 * are paid out to the merchant, the logistic provider and the bank's commission merchant. Each
 * payout goes through Transfer, which skips amounts of zero or less, sends a MoMo transfer through
 * the host and throws unless the host answers 202 Accepted. A payout given a callback type is then
 * tracked twice under one new GUID: as a pending database row and as an entry in
 * MoMoPayCallBackManager.PendingRequests. CheckMerchantBalance adds the pending held refunds to
 * any debt it is given and hands the total to SettleMerchantWithOVAService.
 */
using System;
using System.Linq;
using System.Net;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.IntegrationMessages.MOMOPay;
using Common.Message.MTNRefund;
using Framework.Manager;
using SOLRANEX.DBHelper;
using SOLRANEX.HostsCommunicatorEngine;
using SOLRANEX.Utilities;

namespace Framework.Core
{
    /// <summary>
    /// The MoMo settlement steps the operations and their background jobs share. Amounts are in
    /// the currency's minor unit.
    /// </summary>
    public static class MomoPayShared
    {
        /// <summary>
        /// Stores the bulk transaction that settles an amount with a merchant.
        /// </summary>
        public static Transaction StoreTransaction(Merchant merchant, Terminal terminal, long amount, int currencyId, string urn, HostsCommunicator host)
        {
            // DateTime.Now is local server time. The same convention is used for every timestamp
            // written in this class.
            var transaction = new Transaction
            {
                MerchantRefId = merchant.MerchantRefId,
                TerminalNodeId = terminal.NodeId,
                Amount = amount,
                CurrencyId = currencyId,
                URN = urn,
                HostId = host.HostID,
                DateTime = DateTime.Now
            };
            // StoreAMSTransaction links its credit through bulkTransaction.ID, so it should be
            // given the object this method returns.
            TransactionDBHelper.SaveTransaction(transaction);
            return transaction;
        }

        /// <summary>
        /// Credits the bulk transaction's amount to the merchant's account.
        /// </summary>
        public static long StoreAMSTransaction(Merchant merchant, Terminal terminal, Transaction bulkTransaction, long amount, long netAmount)
        {
            // No transaction type is set and both amounts stay positive, which marks this as a
            // credit. The OVA withdrawal in SettleMerchantWithOVAService stores negative amounts
            // instead. The return value is whatever SaveAMSTransaction returns.
            return AMSTransactionsDBHelper.SaveAMSTransaction(new AMSTransactions
            {
                TxnId = bulkTransaction.ID,
                Amount = amount,
                NetAmount = netAmount,
                MerchantRefID = merchant.MerchantRefId,
                CreateDateTime = DateTime.Now,
                UpdateDateTime = DateTime.Now
            });
        }

        /// <summary>
        /// Marks the bulk transaction settled by the MoMo transaction that moved its money.
        /// </summary>
        public static void SettleBulkTransaction(GetTransferStatusRes transferStatus, Transaction bulkTransaction)
        {
            // The transaction is marked settled even when transferStatus is null. In that case
            // ExternalReferenceId is saved as null.
            bulkTransaction.IsSettled = true;
            bulkTransaction.ExternalReferenceId = transferStatus?.financialTransactionId;
            TransactionDBHelper.SaveTransaction(bulkTransaction);
        }

        /// <summary>
        /// Transfers the amount kept until delivery to the merchant's MoMo account.
        /// </summary>
        public static void TransferDeliveryAmount(MomoPaySettelmentAfterDelivery merchantReq, int hostId, long deliveryAmount)
        {
            var merchant = MerchantDBHelper.GetMerchant(merchantReq.MerchantRefId);
            // A merchant with no MoMo account id makes this look up account id 0.
            var account = MomoPayAccountDbHelper.GetMomoPayAccount(merchant.MomoPayAccountId.GetValueOrDefault());
            // The InitiateTransferToMerchant callback type makes Transfer record this payout as a
            // pending request after a successful send.
            Transfer(hostId, account.MomoPayMobileNumber, deliveryAmount, merchantReq, CallBackType.InitiateTransferToMerchant);
        }

        /// <summary>
        /// Transfers the logistic fees to the logistic provider's MoMo number.
        /// </summary>
        public static void TransferLogisticFees(MomoPaySettelmentAfterDelivery merchantReq, int hostId, long logisticAmount)
        {
            // The payee number is taken straight from the request, with no account lookup as in
            // TransferDeliveryAmount.
            Transfer(hostId, merchantReq.LogisticMobileNumber, logisticAmount, merchantReq, CallBackType.TransferLogisticFees);
        }

        /// <summary>
        /// Transfers the transaction's commission to the bank's commission merchant.
        /// </summary>
        public static void TransferCommissionAmount(MomoPaySettelmentAfterDelivery merchantReq, int hostId)
        {
            var host = MWServer.Instance.HostsFactory.GetHost(hostId);
            // The commission merchant is chosen by the host's bank. A host with no bank id looks
            // up bank 0.
            var commissionMerchant = MerchantDBHelper.GetBankCommissionMerchant(host.BankId.GetValueOrDefault());
            var account = MomoPayAccountDbHelper.GetMomoPayAccount(commissionMerchant.MomoPayAccountId.GetValueOrDefault());
            var commission = MomoPayTransactionCommissionDbHelper.GetByTransactionId(merchantReq.TransactionId);
            // If no commission row exists, the amount becomes 0 and Transfer returns without
            // sending. Passing null as the callback type means a sent commission transfer leaves
            // no pending record.
            Transfer(hostId, account.MomoPayMobileNumber, commission?.CommissionAmount ?? 0, merchantReq, null);
        }

        /// <summary>
        /// Settles the merchant's debt (the refunds held for it, and merchantDebt) with OVA, out of
        /// the merchant's transactions not settled yet.
        /// </summary>
        public static void CheckMerchantBalance(long merchantRefId, int terminalNodeId, long transactionId, long? bankId, long merchantDebt = 0)
        {
            var holdRefundRequests = MomoPayHoldRefundRequestDbHelper.GetByMerchantRefIdAndStatus(merchantRefId, RefundRequestStatus.Pending);
            // Example: merchantDebt 0 with pending refunds of 1500 and 2500 gives a debt of 4000.
            // A negative merchantDebt can offset the refunds, and a total of 0 or less ends the
            // method before anything is changed.
            long debt = merchantDebt + holdRefundRequests.Sum(r => r.RefundTransactionAmount);
            if (debt <= 0)
                return;
            foreach (var holdRefundRequest in holdRefundRequests)
            {
                // The refunds are marked Completed before the OVA settlement is called, so a later
                // call of this method no longer counts them.
                holdRefundRequest.Status = RefundRequestStatus.Completed;
                MomoPayHoldRefundRequestDbHelper.SaveMomoPayHoldRefundRequest(holdRefundRequest);
            }
            var notSettledTransactions = MomoPayTransferAfterDeliveryStatusDbHelper.GetMerchantInitialNotSettleTransactions(merchantRefId);
            // The balance is the sum of NetAmount over the merchant's unsettled transactions. With
            // a debt of 4000, a balance of 3000 makes the service queue the R2P job, while a
            // balance of 5000 makes it record a withdrawal. A null bankId is sent as 0.
            new SettleMerchantWithOVAService().ExecuteOperation(new SettleMerchantWithOVAReq
            {
                MerchantRefId = merchantRefId,
                TerminalNodeId = terminalNodeId,
                TransactionId = transactionId,
                BankId = bankId.GetValueOrDefault(),
                MerchantBalance = notSettledTransactions.Sum(t => t.NetAmount),
                MerchantDebt = debt,
                MerchantTransferNonSettleRequests = notSettledTransactions
            });
        }

        /// <summary>
        /// Sends a MoMo transfer; one with a callback type waits, as a pending request, for its
        /// check.
        /// </summary>
        private static void Transfer(int hostId, string mobileNumber, long amount, MomoPaySettelmentAfterDelivery merchantReq, CallBackType? callBackType)
        {
            // Zero or negative amounts send nothing and record nothing. This is how a missing
            // commission ends quietly.
            if (amount <= 0)
                return;
            var host = MWServer.Instance.HostsFactory.GetHost(hostId);
            var transaction = TransactionDBHelper.GetTransaction(merchantReq.TransactionId);
            // First throws InvalidOperationException if the transaction's currency is not in the
            // cached list.
            var currency = CacheManager.Instance.CurrencyList.First(c => c.Id == transaction.CurrencyId);
            // One GUID serves as the transfer's externalId and RequestReferenceId, as the database
            // row's IdGuid and as the key in PendingRequests. That shared value is what ties the
            // later status check back to this transfer.
            var referenceId = Guid.NewGuid();
            // The amount is converted from minor units with the currency's decimal places and sent
            // as a string. The currency code comes from the currency's Describtion field.
            var response = (MOMOPayExternalRes)host.SendMessage(new MOMOPayTransferReq
            {
                amount = AmountConverter.ConvertFromPiaster(amount, currency.DecimalPlace).ToString(),
                currency = currency.Describtion,
                externalId = referenceId.ToString(),
                payee = new Payer { partyIdType = "MSISDN", partyId = mobileNumber },
                payerMessage = "Transfer for transaction " + merchantReq.TransactionId,
                payeeNote = "Transfer for transaction " + merchantReq.TransactionId
            }, new MOMOPayConfigurations { TransactionType = MOMOPayConstants.MOMOPayTransactionType.Transfer, RequestReferenceId = referenceId.ToString() });
            // A null reply passes the cast and ends here as a business exception. A reply of any
            // other type makes the direct cast throw InvalidCastException first.
            if (response == null || response.ResponseCode != HttpStatusCode.Accepted)
                throw new SOLRANEXBusinessException(MwServerConstants.ErrorInReadingMessageFromServer);
            if (callBackType == null)
                return;

            // The terminal may be missing. The database row then stores a null TerminalNodeId,
            // while the in-memory request stores 0.
            var terminal = TerminalDBHelper.GetOneDefaultTerminalByMerchantRefId(merchantReq.MerchantRefId);
            MomoPayCallBackRequestDBHelper.SaveMomoPayCallBackRequest(new MomoPayCallBackRequest
            {
                IdGuid = referenceId,
                CallBackType = (long)callBackType,
                CallBackStatus = (int)CallBackStatus.Pending,
                HostRefId = host.HostRefId,
                MerchantRefId = merchantReq.MerchantRefId,
                TerminalNodeId = terminal?.NodeId,
                TransactionId = merchantReq.TransactionId,
                TransactionAmount = amount,
                MobileNumber = mobileNumber
            });
            // The database row stores the host's HostRefId, but the in-memory request stores the
            // numeric hostId. RunTime is set ReRunDelay after now. TryAdd only fails on a key
            // already present, and a new GUID makes that unlikely.
            MoMoPayCallBackManager.PendingRequests.TryAdd(referenceId, new PendingRequest
            {
                RunTime = DateTime.Now.Add(MoMoPayCallBackManager.ReRunDelay),
                CallBackType = (long)callBackType,
                CallBackStatus = (int)CallBackStatus.Pending,
                HostId = hostId,
                MerchantRefId = merchantReq.MerchantRefId,
                TerminalNodeId = terminal?.NodeId ?? 0,
                TransactionId = merchantReq.TransactionId,
                TransactionAmount = amount,
                MobileNumber = mobileNumber
            });
        }
    }
}
