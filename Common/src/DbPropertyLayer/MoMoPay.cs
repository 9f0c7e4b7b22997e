/*
 * Row shapes for transactions, account movements, MoMo accounts, callback requests, refunds and
 * after-delivery settlement, mapped by Dapper from columns of the same names. Db.Save writes every
 * settable property except the key, so a property added here needs a column of that name in its
 * table or saves fail. Amounts are whole long numbers.
 */
using System;

namespace Common.DbPropertyLayer
{
    public class Transaction
    {
        public long ID { get; set; }
        public long? MerchantRefId { get; set; }
        public int? TerminalNodeId { get; set; }
        public long? Amount { get; set; }
        public int? CurrencyId { get; set; }
        public string URN { get; set; }
        public int? HostId { get; set; }
        public string ExternalReferenceId { get; set; }
        public bool IsSettled { get; set; }
        public DateTime DateTime { get; set; }
    }

    /// <summary>
    /// A movement on a merchant's account: positive for what the merchant is owed, negative for
    /// what is withdrawn or settled.
    /// </summary>
    public class AMSTransactions
    {
        /// <summary>
        /// AMSTransactionId is the key for Db.Save; TxnId is the column GetAMSTransactionByTxnId
        /// filters on.
        /// </summary>
        public long AMSTransactionId { get; set; }
        public long? TxnId { get; set; }
        public int TransactionTypeId { get; set; }
        /// <summary>
        /// Amount and NetAmount are nullable while the fee fields are not, so a missing amount
        /// reads as null rather than 0.
        /// </summary>
        public long? Amount { get; set; }
        public int CRDRType { get; set; }
        public long MDRCalcValue { get; set; }
        public long ConvFees { get; set; }
        public long Tips { get; set; }
        public long AcqFees { get; set; }
        public long? NetAmount { get; set; }
        public DateTime CreateDateTime { get; set; }
        public DateTime UpdateDateTime { get; set; }
        public long ConsumerAmount { get; set; }
        public long? MerchantRefID { get; set; }
        public bool IsSettled { get; set; }
        public bool IsWithdrawal { get; set; }
        public bool IsSuspect { get; set; }
        public string ExternalReferenceId { get; set; }
        /// <summary>
        /// UpdateAMSTransactionListByBatchId sets BatchId and SuspectDate, along with IsSettled and
        /// IsSuspect, on each row listed under the batch in ApprovalBatchDetail.
        /// </summary>
        public long? BatchId { get; set; }
        public DateTime? SuspectDate { get; set; }
    }

    public class MomoPayAccount
    {
        public long Id { get; set; }
        public string MomoPayMobileNumber { get; set; }
        public bool IsMaster { get; set; }
        public bool EnableMomoQRGenerator { get; set; }
        public bool AllowTransferCommissionAmount { get; set; }
    }

    public class GroupCategoryCode
    {
        public int Id { get; set; }
        public long BankId { get; set; }
        public int CategoryCodeId { get; set; }
        public int AutoSettlementDays { get; set; }
    }

    public class MomoPayAutoSettelmentTransactions
    {
        public long Id { get; set; }
        public long TransactionId { get; set; }
        public DateTime CreationDate { get; set; }
        public DateTime SettelmentDate { get; set; }
        /// <summary>
        /// Stored through Dapper as the enum's number: POA 1, Momoqr 2.
        /// </summary>
        public Common.Constants.Source Source { get; set; }
    }

    public class MomoPayTransactionCommission
    {
        public long Id { get; set; }
        public long TransactionId { get; set; }
        public long CommissionAmount { get; set; }
    }

    /// <summary>
    /// A request sent to the MoMo API whose outcome comes later, by callback or by asking.
    /// </summary>
    public class MomoPayCallBackRequest
    {
        /// <summary>
        /// The Guid key used by Db.Save and GetMomoPayCallBackRequest.
        /// </summary>
        public Guid IdGuid { get; set; }
        public long CallBackType { get; set; }
        public int CallBackStatus { get; set; }
        public int HostRefId { get; set; }
        public long? MerchantRefId { get; set; }
        public int? TerminalNodeId { get; set; }
        public long? TransactionId { get; set; }
        public long? MasterTransactionId { get; set; }
        public long TransactionAmount { get; set; }
        public long TransactionDeliveryAmount { get; set; }
        public long TransactionLogisticFees { get; set; }
        public long? MerchantBalance { get; set; }
        public long? MerchantDebt { get; set; }
        public string MobileNumber { get; set; }
        public string AuthReqId { get; set; }
        public string BaseURL { get; set; }
        public string MomoPayApiUser { get; set; }
        public string MomoPayApiPassword { get; set; }
        public string ResponseStr { get; set; }
        public bool IsProcessing { get; set; }
    }

    public class MomoPayRefundTxnDetails
    {
        public long Id { get; set; }
        public long? MasterTransactionId { get; set; }
        public long? TransactionId { get; set; }
        public long MerchantRefId { get; set; }
        public int TerminalNodeId { get; set; }
        public int Stage { get; set; }
        public int Status { get; set; }
        public string Reason { get; set; }
        public DateTime DateTime { get; set; }
        public long TransactionAmount { get; set; }
        public long TransactionDeliveryAmount { get; set; }
        public long TransactionLogisticFees { get; set; }
    }

    /// <summary>
    /// A merchant's transaction held until its delivery, then settled.
    /// </summary>
    public class MomoPayTransferAfterDeliveryStatus
    {
        public long Id { get; set; }
        public long TransactionId { get; set; }
        public long MerchantRefId { get; set; }
        public long NetAmount { get; set; }
        public long RefundDeliveryAmount { get; set; }
        public long RefundedLogisticFees { get; set; }
        /// <summary>
        /// GetMerchantInitialNotSettleTransactions returns only the rows where this is false.
        /// </summary>
        public bool IsSettled { get; set; }
        public int? HoldReason { get; set; }
        /// <summary>
        /// The value solranex_GetTransferRequests filters on when one is given.
        /// </summary>
        public Guid? HoldRequestRefId { get; set; }
        public long? SettlementTransactionId { get; set; }
    }

    public class MomoPaySettelmentAfterDelivery
    {
        public long Id { get; set; }
        public long TransactionId { get; set; }
        public long MerchantRefId { get; set; }
        public long DeliveryAmount { get; set; }
        public long? LogisticFeesAmount { get; set; }
        public string LogisticMobileNumber { get; set; }
        public bool IsSettled { get; set; }
    }

    public class MomoPayHoldRefundRequest
    {
        public long Id { get; set; }
        public long MerchantRefId { get; set; }
        public long RefundTransactionAmount { get; set; }
        /// <summary>
        /// Dapper reads and writes this enum as its number, so a stored number with no member still
        /// loads.
        /// </summary>
        public Common.Constants.RefundRequestStatus Status { get; set; }
    }

    /// <summary>
    /// Passed whole to GetAllMomoPayRefundTxnsDetails, whose SQL parameters bind to these property
    /// names, so renaming one breaks the query. DisplayStart is the rows to skip and DisplayLength
    /// the page size, 0 meaning all: 40 and 20 give rows 41 to 60 in Id order.
    /// </summary>
    public class GetAllMomoPayRefundTxnsDetailsModel
    {
        public long? MasterTransactionId { get; set; }
        public long? TransactionId { get; set; }
        public int DisplayStart { get; set; }
        public int DisplayLength { get; set; }
    }
}
