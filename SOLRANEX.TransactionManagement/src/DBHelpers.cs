/*
 * Static helpers for the approval-batch tables, each handing one SQL statement and an anonymous
 * parameter object to Db. The batch helpers decide whether a batch may be suspected and total its
 * amounts. The detail, aggregate and balance helpers update the rows tied to one batch id and
 * return what the statement's RETURNING clause yields. Both balance recomputations read
 * AMSTransactions for the merchants picked by the shared BatchMerchants filter and split unsettled
 * amounts by IsSuspect, so they reflect whatever IsSettled and IsSuspect flags are stored when
 * they run. The remaining helpers hand one entity and its key column name to Db.Save.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Common.DbPropertyLayer;
using SOLRANEX.TransactionManagement;

namespace SOLRANEX.DBHelper
{
    public static class ApprovalBatchDBHelper
    {
        public static ApprovalBatch GetApprovalBatch(int id)
        {
            // The anonymous object's only member takes its name, id, from the variable, which is
            // the same as the @id placeholder, so renaming the parameter changes that member's
            // name too.
            return Db.QueryFirst<ApprovalBatch>("SELECT * FROM \"ApprovalBatch\" WHERE \"ID\" = @id", new { id });
        }

        public static int SaveApprovalBatch(ApprovalBatch batch)
        {
            return Db.Save<ApprovalBatch, int>(batch, "ID");
        }

        /// <summary>
        /// A batch is valid to suspect when no refund or void of its transactions (another AMS
        /// transaction of the same TxnId, of the merchants listed, or of any when none is) stays
        /// out of it.
        /// </summary>
        public static bool IsBatchValidToSuspect(DataTable merchants, int batchId)
        {
            // The unboxing cast needs each ID cell to hold exactly a long. An int cell or DBNull
            // throws InvalidCastException. An empty table gives an empty array, which the SQL
            // treats as "all merchants".
            var merchantIds = merchants.Rows.Cast<DataRow>().Select(r => (long)r["ID"]).ToArray();
            // Returns false as soon as one other non-withdrawal transaction shares a TxnId with a
            // batch transaction and has no detail row in the batch. Example: batch 5 holds
            // transaction 10 with TxnId 7, and transaction 11 also has TxnId 7 and merchant 3.
            // With merchants {3} or none, the result is false; with merchants {4}, transaction 11
            // is ignored and the result is true.
            return Db.Scalar<bool>("SELECT NOT EXISTS (SELECT 1 FROM \"ApprovalBatchDetail\" d JOIN \"AMSTransactions\" t ON t.\"AMSTransactionId\" = d.\"AMSTransactionId\""
                + " JOIN \"AMSTransactions\" o ON o.\"TxnId\" = t.\"TxnId\" AND o.\"AMSTransactionId\" <> t.\"AMSTransactionId\" AND NOT o.\"IsWithdrawal\""
                + " WHERE d.\"BatchId\" = @batchId AND (cardinality(@merchantIds) = 0 OR o.\"MerchantRefID\" = ANY(@merchantIds))"
                + " AND NOT EXISTS (SELECT 1 FROM \"ApprovalBatchDetail\" od WHERE od.\"BatchId\" = @batchId AND od.\"AMSTransactionId\" = o.\"AMSTransactionId\"))", new { batchId, merchantIds });
        }

        /// <summary>
        /// The net amount of the batch's and its children's AMS transactions that are not suspected.
        /// </summary>
        public static long GetTotalAMSAmountByBatchID(long batchId)
        {
            // Follows ParentId one level only, so grandchild batches are not counted. A
            // transaction is counted once per matching detail row. COALESCE turns "no rows" into
            // 0. Example: batch 5 has a net amount of 100, and its child 6 has 50 that is
            // suspected, so the total is 100.
            return Db.Scalar<long>("SELECT COALESCE(SUM(a.\"NetAmount\"), 0) FROM \"AMSTransactions\" a JOIN \"ApprovalBatchDetail\" d ON d.\"AMSTransactionId\" = a.\"AMSTransactionId\""
                + " JOIN \"ApprovalBatch\" b ON b.\"ID\" = d.\"BatchId\" WHERE (b.\"ID\" = @batchId OR b.\"ParentId\" = @batchId) AND NOT a.\"IsSuspect\"", new { batchId });
        }
    }

    public static class ApprovalBatchDetailDBHelper
    {
        /// <summary>
        /// Marks invalid, and returns, the batch's details whose AMS transaction is already
        /// settled (for a settle batch) or suspected (for a suspect batch).
        /// </summary>
        public static List<ApprovalBatchDetail> UpdateApprovalBatchDetailStatusId(int? batchId)
        {
            // Details whose transaction has the chosen flag false are left untouched and are not
            // returned. A null batchId makes d."BatchId" = NULL never true in SQL, so nothing is
            // updated and the list is empty.
            return Db.Query<ApprovalBatchDetail>("UPDATE \"ApprovalBatchDetail\" d SET \"StatusId\" = @invalid FROM \"AMSTransactions\" a, \"ApprovalBatch\" b"
                + " WHERE d.\"BatchId\" = @batchId AND b.\"ID\" = d.\"BatchId\" AND a.\"AMSTransactionId\" = d.\"AMSTransactionId\""
                + " AND CASE WHEN b.\"IsSettle\" THEN a.\"IsSettled\" ELSE a.\"IsSuspect\" END RETURNING d.*", new { batchId, invalid = (int)ApprovalBatchStatusEnum.Invalid });
        }
    }

    public static class AggAMSTransactionsDBHelper
    {
        public static List<AggAMSTransactions> UpdateAggAMSTransactionListByBatchId(long batchId, bool isSettled, bool isSuspect)
        {
            // Both flags are overwritten together on every aggregate of the batch, so callers must
            // pass the intended value of each, not just the one they mean to change.
            return Db.Query<AggAMSTransactions>("UPDATE \"AggAMSTransactions\" SET \"IsSettled\" = @isSettled, \"IsSuspect\" = @isSuspect WHERE \"BatchId\" = @batchId RETURNING *", new { batchId, isSettled, isSuspect });
        }

        /// <summary>
        /// Points the batch's aggregated transactions at the withdrawal of its parent batch.
        /// </summary>
        public static int UpdateAggAMSTransactionWithdrawalAMSId(long batchId)
        {
            // The subquery yields NULL when the batch has no parent or does not exist, so in that
            // case the aggregates' WithdrawalAMSId is cleared rather than left as it was.
            return Db.Execute("UPDATE \"AggAMSTransactions\" SET \"WithdrawalAMSId\" = (SELECT p.\"AMSId\" FROM \"ApprovalBatch\" c JOIN \"ApprovalBatch\" p ON p.\"ID\" = c.\"ParentId\" WHERE c.\"ID\" = @batchId)"
                + " WHERE \"BatchId\" = @batchId", new { batchId });
        }
    }

    public static class AMSBalanceDBHelper
    {
        /// <summary>
        /// Recomputes, and returns, the balances of the batch's merchants.
        /// </summary>
        public static List<AMSBalance> UpdateAMSBalanceListByBatchId(long batchId)
        {
            // Each listed merchant's balance becomes the sum of all its unsettled, unsuspected
            // transactions, not only those in this batch. Example: net amounts 100 and -30 give
            // 70; no such rows gives 0.
            return Db.Query<AMSBalance>("UPDATE \"AMSBalance\" b SET \"Balance\" = (SELECT COALESCE(SUM(\"NetAmount\"), 0) FROM \"AMSTransactions\" WHERE \"MerchantRefID\" = b.\"MerchantRefId\" AND NOT \"IsSettled\" AND NOT \"IsSuspect\")"
                + BatchMerchants + " RETURNING *", new { batchId });
        }

        internal const string BatchMerchants = " WHERE b.\"MerchantRefId\" IN (SELECT a.\"MerchantRefID\" FROM \"AMSTransactions\" a JOIN \"ApprovalBatchDetail\" d ON d.\"AMSTransactionId\" = a.\"AMSTransactionId\" WHERE d.\"BatchId\" = @batchId)";
    }

    public static class ShadowBalanceDBHelper
    {
        /// <summary>
        /// Recomputes, and returns, the shadow balances of the batch's merchants.
        /// </summary>
        public static List<ShadowBalance> UpdateShadowBalanceListByBatchId(long batchId)
        {
            // The complement of the AMS balance: it counts unsettled transactions that are
            // suspected. An unsettled transaction therefore lands in exactly one of the two
            // balances, and a settled one in neither.
            return Db.Query<ShadowBalance>("UPDATE \"ShadowBalance\" b SET \"CurrentBalance\" = (SELECT COALESCE(SUM(\"NetAmount\"), 0) FROM \"AMSTransactions\" WHERE \"MerchantRefID\" = b.\"MerchantRefId\" AND NOT \"IsSettled\" AND \"IsSuspect\")"
                + AMSBalanceDBHelper.BatchMerchants + " RETURNING *", new { batchId });
        }
    }

    public static class AMSBalanceAuditDBHelper
    {
        public static long SaveAMSBalanceLog(AMSBalanceAudit audit)
        {
            return Db.Save<AMSBalanceAudit, long>(audit, "Id");
        }
    }

    public static class ShadowBalanceAuditDBHelper
    {
        public static long ShadowBalanceAuditInsert(ShadowBalanceAudit audit)
        {
            return Db.Save<ShadowBalanceAudit, long>(audit, "Id");
        }
    }

    public static class AMSTransactionsAuditDBHelper
    {
        public static long SaveAMSTransactionAudit(AMSTransactionsAudit audit)
        {
            return Db.Save<AMSTransactionsAudit, long>(audit, "Id");
        }
    }

    public static class UserProfileDBHelper
    {
        public static UserProfile GetUserProfile(long userId, bool includeDeleted)
        {
            return Db.QueryFirst<UserProfile>("SELECT * FROM \"UserProfile\" WHERE \"UserId\" = @userId", new { userId });
        }
    }

    public static class SendEmailLogsDBHelper
    {
        public static long SaveSendEmailLogs(SendEmailLogs log)
        {
            return Db.Save<SendEmailLogs, long>(log, "Id");
        }
    }

    public static class DisputeDBHelper
    {
        public static long SaveDispute(Dispute dispute)
        {
            return Db.Save<Dispute, long>(dispute, "Id");
        }
    }
}
