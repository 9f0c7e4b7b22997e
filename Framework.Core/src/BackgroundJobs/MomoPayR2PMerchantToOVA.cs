/*
 * Requests money from a merchant's MoMo Pay wallet to cover the gap between its debt and its
 * balance, and stores the state a later callback needs. R2PMerchantToOVA loads the merchant and
 * terminal and finds the MoMo Pay host for the merchant's bank. It marks the given non-settled
 * transfers as held under a fresh request Guid, then sends a SendR2PReqMoMo through that host. An
 * Accepted reply leads to a Processing refund record, a pending callback row and an in-memory
 * pending request, all keyed by the same Guid. Any other reply or exception is recorded, logged
 * and rethrown, and request and response JSON pass through static log properties into an encrypted
 * communication log.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.CubeMessages;
using Common.Message.IntegrationMessages;
using Common.Message.IntegrationMessages.MOMOPay;
using Framework.Manager;
using Newtonsoft.Json;
using SOLRANEX.DBHelper;
using SOLRANEX.Security;
using SOLRANEX.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Common.Message.BankMessages.MomoPay;
using SOLRANEX.HostsCommunicatorEngine;

namespace Framework.Core.BackgroundJobs
{
    public class MomoPayR2PMerchantToOVA
    {
        /// <summary>
        /// Id of the communication log row. It starts at 0 and is assigned only in the catch block
        /// from LogCommunicationMessage's return value, so a later call on this instance passes the
        /// id left by an earlier failure.
        /// </summary>
        private long currCommunicationLogId = 0;
        #region Log Fields

        private static string _InternalRequest;
        /// <summary>
        /// These log properties are static, so every instance and every call shares one value. Each
        /// setter also stamps the matching LogDateTime property with the current local time, in a
        /// 12-hour format with milliseconds and AM/PM.
        /// </summary>
        protected static string InternalRequest
        {
            get
            {
                return _InternalRequest;
            }
            set
            {
                InternalRequestLogDateTime = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss.fff tt");
                _InternalRequest = value;
            }
        }

        private static string InternalRequestLogDateTime { get; set; }

        private static string _InternalResponse;
        protected static string InternalResponse
        {
            get
            {
                return _InternalResponse;
            }
            set
            {
                InternalResponseLogDateTime = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss.fff tt");
                _InternalResponse = value;
            }
        }

        private static string InternalResponseLogDateTime { get; set; }

        private static string _ExternalRequest;
        protected static string ExternalRequest
        {
            get
            {
                return _ExternalRequest;
            }
            set
            {
                ExternalRequestLogDateTime = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss.fff tt");
                _ExternalRequest = value;
            }
        }

        private static string ExternalRequestLogDateTime { get; set; }

        private static string _ExternalResponse;
        protected static string ExternalResponse
        {
            get
            {
                return _ExternalResponse;
            }
            set
            {
                ExternalResponseLogDateTime = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss.fff tt");
                _ExternalResponse = value;
            }
        }

        private static string ExternalResponseLogDateTime { get; set; }

        #endregion

        /// <summary>
        /// The amount requested is merchantDebt minus merchantBalance, in the smallest currency
        /// unit; for example, debt 15000 and balance 5000 ask for 10000. Success means the request
        /// was accepted and queued for a callback. A missing host, a non-Accepted reply or any
        /// other exception ends in the catch, which logs and rethrows. masterTransactionId is only
        /// copied into the saved records.
        /// </summary>
        public void R2PMerchantToOVA(long merchantRefId, int terminalNodeId, long? masterTransactionId, long transactionId, long merchantBalance, long merchantDebt, List<MomoPayTransferAfterDeliveryStatus> merchantTransferNonSettleRequests)
        {
            // Loaded before the try, so the catch can still read MerchantRefId and NodeId when it
            // logs a failure.
            var merchant = MerchantDBHelper.GetMerchant(merchantRefId);
            var terminal = TerminalDBHelper.GetTerminal(terminalNodeId);

            try
            {
                #region Log Internal Request
                // Snapshot of the inputs, including the computed Amount and the transfer list,
                // serialized into InternalRequest for the communication log.
                var currInternalRequest = new
                {
                    MerchantRefId = merchantRefId,
                    TerminalNodeId = terminalNodeId,
                    TransactionId = transactionId,
                    MerchantBalance = merchantBalance,
                    MerchantDebt = merchantDebt,
                    Amount = merchantDebt - merchantBalance,
                    MerchantTransferAfterDeliveryStatus = merchantTransferNonSettleRequests
                };
                InternalRequest = JsonConvert.SerializeObject(currInternalRequest);
                #endregion

                // The host must use the MoMo Pay message format and belong to the merchant's bank,
                // and the first match wins. If none matches, HostNotExist is thrown before
                // anything is saved.
                var momoPayAPIHost = MWServer.Instance.HostsFactory.HostsList.Where(s => s.MessageFormat == MessageFormat.MomoPayType).Where(s => s.BankId == merchant.BankId).FirstOrDefault();
                if (momoPayAPIHost == null)
                {
                    throw new SOLRANEXBusinessException(MwServerConstants.HostNotExist);
                }

                // This one Guid ties the whole flow together. It is the RequestReferenceId given
                // to the host, the request's externalId, each held transfer's HoldRequestRefId,
                // the callback row's IdGuid and the PendingRequests key.
                var momoPayRequestId = Guid.NewGuid();

                var additionalConfigurations = new MOMOPayConfigurations()
                {
                    TransactionType = MOMOPayConstants.MOMOPayTransactionType.RequestToPayMerchant,
                    RequestReferenceId = momoPayRequestId.ToString()
                };

                // Held transfers are saved before the request is sent, so they stay marked with
                // ConsecutiveSettlementFailed and this Guid even when the send fails. An empty
                // list simply skips this step.
                foreach (var momoPayTransferAfterDeliveryStatus in merchantTransferNonSettleRequests)
                {
                    momoPayTransferAfterDeliveryStatus.HoldReason = (int)MomoPayNonSettlementHoldReason.ConsecutiveSettlementFailed;
                    momoPayTransferAfterDeliveryStatus.HoldRequestRefId = momoPayRequestId;
                    MomoPayTransferAfterDeliveryStatusDbHelper.SaveMomoPayTransfetAfterDeliveryStatus(momoPayTransferAfterDeliveryStatus);
                }

                var transaction = TransactionDBHelper.GetTransaction(transactionId);

                // A merchant with no MomoPayAccountId looks up account id 0, through
                // GetValueOrDefault.
                var momoPayMerchantAccount = MomoPayAccountDbHelper.GetMomoPayAccount(merchant.MomoPayAccountId.GetValueOrDefault());
                var applicationCurrency = CacheManager.Instance.CurrencyList.FirstOrDefault(s => s.Id == transaction.CurrencyId);
                // Same difference as the logged Amount. ConvertFromPiaster scales it by the
                // transaction currency's DecimalPlace to make the amount string that is sent.
                var amount = merchantDebt - merchantBalance;
                var requestedAmount = AmountConverter.ConvertFromPiaster(amount, applicationCurrency.DecimalPlace);

                // The payer is identified by MSISDN, using the merchant's MoMo Pay mobile number.
                // Both text notes carry the merchant name, the merchant id or ref id, and the
                // converted amount.
                var momoPayRequest = new SendR2PReqMoMo()
                {
                    amount = requestedAmount.ToString(),
                    currency = applicationCurrency?.Describtion,
                    externalId = momoPayRequestId.ToString(),
                    payer = new Common.Message.IntegrationMessages.MOMOPay.Payer() { partyIdType = "MSISDN", partyId = momoPayMerchantAccount.MomoPayMobileNumber },
                    payerMessage = $"Request to pay to merchant {merchant.MerchantName} with merchant ID {merchant.MerchantId} to settle amount {requestedAmount} with OVA",
                    payeeNote = $"Request to pay to merchant {merchant.MerchantName} with merchant ref ID {merchant.MerchantRefId} to settle amount {requestedAmount} with OVA"
                };


                ExternalRequest = JsonConvert.SerializeObject(momoPayRequest);

                // additionalConfigurations tells the host this is a RequestToPayMerchant
                // transaction, with the Guid as its reference.
                var responseAsExternalResponseBase = momoPayAPIHost.SendMessage(momoPayRequest, additionalConfigurations);

                ExternalResponse = JsonConvert.SerializeObject(responseAsExternalResponseBase);
                // A null reply stays null and is treated as a failure below. A non-null reply is
                // cast to MOMOPayExternalRes so its HTTP status can be read.
                MOMOPayExternalRes response = null;
                if (responseAsExternalResponseBase != null)
                    response = (MOMOPayExternalRes)responseAsExternalResponseBase;

                #region Save to momopay Notification
                var transactionDetails = new MomoPayRefundTxnDetails()
                {
                    Stage = (int)RefundTransactionStage.OVAToMomopay,
                    MerchantRefId = merchant.MerchantRefId,
                    TerminalNodeId = terminal.NodeId,
                    TransactionAmount = amount,
                    DateTime = DateTime.Now,
                    TransactionId = transactionId,
                    Reason = "R2P Merchant to OVA",
                    MasterTransactionId = masterTransactionId
                };
                // Only HTTP 202 Accepted counts as success. Otherwise the refund record is saved
                // as Failed, and the exception thrown here is caught below, logged and rethrown.
                if (response == null || response.ResponseCode != HttpStatusCode.Accepted)
                {
                    transactionDetails.Status = (int)RefundTransactionStatus.Failed;
                    MomoPayRefundTxnDetailsDbHelper.SaveMomoPayRefundTxnDetails(transactionDetails);
                    throw new SOLRANEXException(MwServerConstants.ErrorInReadingMessageFromServer);
                }

                // At acceptance the outcome is not yet known, so the record stays Processing until
                // the callback arrives.
                transactionDetails.Status = (int)RefundTransactionStatus.Processing;
                MomoPayRefundTxnDetailsDbHelper.SaveMomoPayRefundTxnDetails(transactionDetails);

                // Persisted callback row with Pending status. It carries the host credentials,
                // amounts and ids that callback handling needs.
                MomoPayCallBackRequestDBHelper.SaveMomoPayCallBackRequest(new MomoPayCallBackRequest()
                {
                    IdGuid = momoPayRequestId,
                    CallBackType = (long)CallBackType.MerchantToOVA,
                    CallBackStatus = (int)CallBackStatus.Pending,
                    MerchantRefId = merchant.MerchantRefId,
                    TerminalNodeId = terminal.NodeId,
                    MobileNumber = momoPayMerchantAccount.MomoPayMobileNumber,
                    TransactionId = transactionId,
                    HostRefId = momoPayAPIHost.HostRefId,
                    TransactionAmount = amount,
                    MomoPayApiPassword = momoPayAPIHost.APIUserPassword,
                    MomoPayApiUser = momoPayAPIHost.APIUserId,
                    MerchantBalance = merchantBalance,
                    MerchantDebt = merchantDebt,
                    MasterTransactionId = masterTransactionId
                });

                // In-memory twin of the callback row, due five minutes from now and keyed by the
                // same Guid in MoMoPayCallBackManager.PendingRequests. It stores the host's
                // HostID, while the row stores HostRefId.
                var request = new PendingRequest()
                {
                    RunTime = DateTime.Now.AddMinutes(5),
                    CallBackType = (long)CallBackType.MerchantToOVA,
                    CallBackStatus = (int)CallBackStatus.Pending,
                    MerchantRefId = merchant.MerchantRefId,
                    TerminalNodeId = terminal.NodeId,
                    MobileNumber = momoPayMerchantAccount.MomoPayMobileNumber,
                    TransactionId = transactionId,
                    HostId = momoPayAPIHost.HostID,
                    TransactionAmount = amount,
                    MomoPayApiPassword = momoPayAPIHost.APIUserPassword,
                    MomoPayApiUser = momoPayAPIHost.APIUserId,
                    MerchantBalance = merchantBalance,
                    MerchantDebt = merchantDebt,
                    MasterTransactionId = masterTransactionId
                };

                MoMoPayCallBackManager.PendingRequests.TryAdd(momoPayRequestId, request);

                #endregion

                #region Log Communication Message

                // Each non-blank log text is RC5-encrypted, and blank ones are logged as null.
                // Elapsed time, status and response code are logged as zero or null.
                string logInternalRequest = !string.IsNullOrWhiteSpace(InternalRequest) ? RC5DataEncryption.EncryptData(InternalRequest) : null;
                string logInternalResponse = !string.IsNullOrWhiteSpace(InternalResponse) ? RC5DataEncryption.EncryptData(InternalResponse) : null;
                string logExternalRequest = !string.IsNullOrWhiteSpace(ExternalRequest) ? RC5DataEncryption.EncryptData(ExternalRequest) : null;
                string logExternalResponse = !string.IsNullOrWhiteSpace(ExternalResponse) ? RC5DataEncryption.EncryptData(ExternalResponse) : null;
                long logElapsedTime = 0L;
                int logStatus = 0;
                string responseCode = null;
                string responseDescription = null;

                int? currMerchantRefId = (int)merchant.MerchantRefId;
                int? currTerminalNodeId = terminal.NodeId;
                LogManager.LogCommunicationMessage(logInternalRequest, logInternalResponse, logExternalRequest, logExternalResponse, logElapsedTime, currTerminalNodeId, currMerchantRefId, null, null, logStatus, responseCode, currCommunicationLogId, nameof(MomoPayR2PMerchantToOVA),
                    responseDescription);
                #endregion
            }
            catch (Exception ex)
            {
                #region Log Communication Message
                string logInternalRequest = !string.IsNullOrWhiteSpace(InternalRequest) ? RC5DataEncryption.EncryptData(InternalRequest) : null;
                string logInternalResponse = !string.IsNullOrWhiteSpace(InternalResponse) ? RC5DataEncryption.EncryptData(InternalResponse) : null;
                string logExternalRequest = !string.IsNullOrWhiteSpace(ExternalRequest) ? RC5DataEncryption.EncryptData(ExternalRequest) : null;
                string logExternalResponse = !string.IsNullOrWhiteSpace(ExternalResponse) ? RC5DataEncryption.EncryptData(ExternalResponse) : null;
                long logElapsedTime = 0L;
                int logStatus = 0;
                string responseCode = null;
                string responseDescription = null;

                int? currMerchantRefId = (int)merchant.MerchantRefId;
                int? currTerminalNodeId = terminal.NodeId;
                // The returned log id is kept in currCommunicationLogId, so LogException below
                // attaches the exception to this log entry.
                currCommunicationLogId = LogManager.LogCommunicationMessage(logInternalRequest, logInternalResponse, logExternalRequest, logExternalResponse, logElapsedTime, currTerminalNodeId, currMerchantRefId, null, null, logStatus, responseCode, currCommunicationLogId, nameof(MomoPayR2PMerchantToOVA),
                    responseDescription);
                #endregion

                LogManager.LogException(ex, currCommunicationLogId);
                // After logging, the caller still receives the failure.
                throw ex;
            }
        }

        #region Class
        /// <summary>
        /// Body of the request-to-pay message. These lower-case property names are what JsonConvert
        /// writes into the logged ExternalRequest.
        /// </summary>
        class SendR2PReqMoMo : ExternalRequestBase
        {
            public string amount { get; set; }
            public object currency { get; set; }
            public string externalId { get; set; }
            public object payer { get; set; }
            public string payerMessage { get; set; }
            public object payeeNote { get; set; }
        }

        #endregion
    }
}
