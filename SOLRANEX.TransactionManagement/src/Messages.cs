/*
 * Request and response shapes for the transaction-management operations: manual settlement, email
 * logging, bulk dispute saving and a paged MoMo refund-detail search.
 */
using System;
using System.Collections.Generic;
using Common.Constants;
using Common.DbPropertyLayer;

namespace Common.Message.TransactionMessages
{
    public class ManualSettlementReq
    {
        public string BatchIdsList { get; set; }
        public int ApprovalStatus { get; set; }
        public string RejectReason { get; set; }
    }

    public class ManualSettlementRes
    {
    }

    public class LogSendEmailReq
    {
        public string Email { get; set; }
        public long? TxnId { get; set; }
    }

    public class LogSendEmailRes
    {
        public SuccessEnum Success { get; set; }
    }

    public class SaveBulkDisputeReq
    {
        /// <summary>
        /// SaveBulkDispute iterates this list directly. Null throws NullReferenceException; an
        /// empty list saves nothing but still reports Success.
        /// </summary>
        public List<Dispute> Disputes { get; set; }
    }

    public class SaveBulkDisputeRes
    {
        public SuccessEnum Success { get; set; }
    }

    public class FetchMomoPayRefundTransactionDetailsReq
    {
        /// <summary>
        /// The nullable filters can tell an absent value (null) from 0.
        /// </summary>
        public long? MasterTransactionId { get; set; }
        public long? TransactionId { get; set; }
        public long? MerchantId { get; set; }
        public long? TerminalId { get; set; }
        /// <summary>
        /// These int fields cannot; when they are missing from JSON, Json.NET leaves them at 0.
        /// </summary>
        public int DisplayStart { get; set; }
        public int DisplayLength { get; set; }
    }

    public class FetchMomoPayRefundTransactionDetailsRes
    {
        public List<MomoPayRefundTransactionDetailsViewModel> MomoPayRefundTxnDetails { get; set; }
        public int TotalCount { get; set; }
    }

    public class MomoPayRefundTransactionDetailsViewModel
    {
        public long Id { get; set; }
        public DateTime DateTime { get; set; }
        public long? TransactionId { get; set; }
        public long? MasterTransactionId { get; set; }
        public long MerchantId { get; set; }
        public long MerchantRefId { get; set; }
        public long TerminalId { get; set; }
        public int TerminalNodeId { get; set; }
        public string Reason { get; set; }
        public int Stage { get; set; }
        public int Status { get; set; }
        public long TransactionAmount { get; set; }
        public long TransactionDeliveryAmount { get; set; }
        public long TransactionLogisticFees { get; set; }
    }
}
