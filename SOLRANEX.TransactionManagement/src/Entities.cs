/*
 * Plain property classes for the settlement, balance, audit, profile, email-log and dispute
 * tables, plus a message constant and the batch status enum. Their property names are the column
 * names the helpers' SQL uses, keeping each column's casing, such as ApprovalBatch.ID but
 * ApprovalBatchDetail.Id.
 */
using System;

namespace Common.DbPropertyLayer
{
    /// <summary>
    /// A maker's batch of merchants' AMS transactions to settle (IsSettle) or to suspect, which a
    /// checker approves or rejects; a batch may be the child of another.
    /// </summary>
    public class ApprovalBatch
    {
        public int ID { get; set; }
        /// <summary>
        /// Null for a top-level batch. The total and withdrawal helpers follow this link up or down
        /// by one level only.
        /// </summary>
        public int? ParentId { get; set; }
        public int Status { get; set; }
        /// <summary>
        /// Chooses which transaction flag the detail-invalidation helper tests: IsSettled when
        /// true, IsSuspect when false.
        /// </summary>
        public bool IsSettle { get; set; }
        public string RejectReason { get; set; }
        public long? MakerId { get; set; }
        public long? CheckerId { get; set; }
        public DateTime? UpdateDate { get; set; }
        /// <summary>
        /// A parent batch's AMSId is what the withdrawal helper copies into its children's
        /// aggregates as WithdrawalAMSId.
        /// </summary>
        public long? AMSId { get; set; }
    }

    public class ApprovalBatchDetail
    {
        public int Id { get; set; }
        public int BatchId { get; set; }
        public long AMSTransactionId { get; set; }
        /// <summary>
        /// Holds an ApprovalBatchStatusEnum value as an int. The invalidation helper writes 5
        /// (Invalid) here.
        /// </summary>
        public int StatusId { get; set; }
    }

    /// <summary>
    /// A merchant's AMS transactions of one batch, summed.
    /// </summary>
    public class AggAMSTransactions
    {
        public long Id { get; set; }
        public long BatchId { get; set; }
        public long MerchantRefId { get; set; }
        public long Amount { get; set; }
        public bool IsSettled { get; set; }
        public bool IsSuspect { get; set; }
        /// <summary>
        /// Null until the withdrawal helper points it at the parent batch's AMSId, and null again
        /// if that batch has no parent.
        /// </summary>
        public long? WithdrawalAMSId { get; set; }
    }

    /// <summary>
    /// What a merchant is owed: its AMS transactions neither settled nor suspected.
    /// </summary>
    public class AMSBalance
    {
        public long AMSBalanceId { get; set; }
        public long MerchantRefId { get; set; }
        /// <summary>
        /// Recomputed in full from AMSTransactions by the balance helper, not adjusted by a delta.
        /// </summary>
        public long Balance { get; set; }
    }

    /// <summary>
    /// What a merchant has suspected and not settled.
    /// </summary>
    public class ShadowBalance
    {
        public long Id { get; set; }
        public long MerchantRefId { get; set; }
        /// <summary>
        /// Recomputed the same way from the merchant's unsettled, suspected transactions.
        /// </summary>
        public long CurrentBalance { get; set; }
    }

    public class AMSBalanceAudit
    {
        public long Id { get; set; }
        public long AMSBalanceId { get; set; }
        public DateTime CreateDate { get; set; }
        public string AuditMessage { get; set; }
    }

    public class ShadowBalanceAudit
    {
        public long Id { get; set; }
        public long MerchantRefId { get; set; }
        public long OriginalTrxnId { get; set; }
        public DateTime CreateDate { get; set; }
        public string AuditMessage { get; set; }
    }

    public class AMSTransactionsAudit
    {
        public long Id { get; set; }
        public long AMSTxnID { get; set; }
        public long? TrxnId { get; set; }
        public DateTime CreateDateTime { get; set; }
        public string AuditMessage { get; set; }
    }

    public class UserProfile
    {
        public long UserId { get; set; }
        public string UserName { get; set; }
        public long? MerchantRefId { get; set; }
    }

    public class SendEmailLogs
    {
        public long Id { get; set; }
        public string Email { get; set; }
        public long TxnId { get; set; }
        public DateTime RequestDateTime { get; set; }
    }

    public class Dispute
    {
        public long Id { get; set; }
        public long TransactionId { get; set; }
        public string Reason { get; set; }
        public DateTime CreateDate { get; set; }
    }
}

namespace Common.Constants
{
    public static class BusinessExceptionConstants
    {
        public const string InvalidTransactionId = "Invalid transaction id or email";
    }
}

namespace SOLRANEX.TransactionManagement
{
    /// <summary>
    /// The values start at 1 and are stored as plain ints, so default(0) matches no member, and
    /// renumbering would change the meaning of rows already stored.
    /// </summary>
    public enum ApprovalBatchStatusEnum
    {
        Pending = 1,
        Completed = 2,
        Rejected = 3,
        Failed = 4,
        Invalid = 5
    }
}
