/*
 * Reads and writes merchant, terminal, transaction and MoMo rows, each method running one SQL
 * statement through Db on its own connection. Single-row reads return the first mapped row or null
 * when none matches, and list reads return an empty list when nothing matches. Save methods call
 * Db.Save, which inserts without the key when it is 0, else updates the row with that key, or
 * inserts it with that key if no row is updated; the key from the database is then set back on the
 * entity.
 */
using System;
using System.Collections.Generic;
using Common.Constants;
using Common.DbPropertyLayer;

namespace SOLRANEX.DBHelper
{
    public static class MerchantDBHelper
    {
        public static Merchant GetMerchant(long merchantRefId, bool includeDeleted = false)
        {
            // Filters on MerchantRefId alone; with no ORDER BY, which row comes back when several
            // match is up to the database.
            return Db.QueryFirst<Merchant>("SELECT * FROM \"Merchant\" WHERE \"MerchantRefId\" = @merchantRefId", new { merchantRefId });
        }

        public static Merchant GetMerchantByMerchantId(decimal merchantId)
        {
            return Db.QueryFirst<Merchant>("SELECT * FROM \"Merchant\" WHERE \"MerchantId\" = @merchantId", new { merchantId });
        }

        public static List<Merchant> GetMerchantByMobile(string mobileNumber)
        {
            // Returns every merchant with this exact mobile number, as several may share it; an
            // unknown number gives an empty list.
            return Db.Query<Merchant>("SELECT * FROM \"Merchant\" WHERE \"MobileNumber\" = @mobileNumber", new { mobileNumber });
        }

        public static Merchant GetBankCommissionMerchant(long bankId)
        {
            // The boolean column is tested on its own, so rows where it is false or null are left
            // out; with several such merchants for one bank, no order picks among them.
            return Db.QueryFirst<Merchant>("SELECT * FROM \"Merchant\" WHERE \"BankId\" = @bankId AND \"IsBankCommissionMerchant\"", new { bankId });
        }
    }

    public static class TerminalDBHelper
    {
        public static Terminal GetTerminal(int nodeId)
        {
            return Db.QueryFirst<Terminal>("SELECT * FROM \"Terminal\" WHERE \"NodeId\" = @nodeId", new { nodeId });
        }

        public static Terminal GetOneDefaultTerminalByMerchantRefId(long merchantRefId)
        {
            // IsDefault DESC puts true before false and the lowest NodeId breaks ties: nodes 7
            // (default) and 3 give 7, neither default gives 3. A terminal comes back even when
            // none is default.
            return Db.QueryFirst<Terminal>("SELECT * FROM \"Terminal\" WHERE \"MerchantRefId\" = @merchantRefId ORDER BY \"IsDefault\" DESC, \"NodeId\" LIMIT 1", new { merchantRefId });
        }

        public static Terminal GetMerchantDigitalQRTerminal(long merchantRefId)
        {
            // LIMIT 1 with no ORDER BY, so among several digital QR terminals any one may come
            // back.
            return Db.QueryFirst<Terminal>("SELECT * FROM \"Terminal\" WHERE \"MerchantRefId\" = @merchantRefId AND \"IsDigitalQR\" LIMIT 1", new { merchantRefId });
        }
    }

    public static class TransactionDBHelper
    {
        public static Transaction GetTransaction(long id)
        {
            return Db.QueryFirst<Transaction>("SELECT * FROM \"Transaction\" WHERE \"ID\" = @id", new { id });
        }

        public static long SaveTransaction(Transaction transaction)
        {
            // A transaction whose ID is 0 is inserted and gets its ID from the database.
            return Db.Save<Transaction, long>(transaction, "ID");
        }
    }

    public static class AMSTransactionsDBHelper
    {
        public static AMSTransactions GetAMSTransaction(long id)
        {
            return Db.QueryFirst<AMSTransactions>("SELECT * FROM \"AMSTransactions\" WHERE \"AMSTransactionId\" = @id", new { id });
        }

        public static AMSTransactions GetAMSTransactionByTxnId(long txnId)
        {
            // Skips withdrawal rows and takes the lowest AMSTransactionId among the rest for this
            // transaction.
            return Db.QueryFirst<AMSTransactions>("SELECT * FROM \"AMSTransactions\" WHERE \"TxnId\" = @txnId AND NOT \"IsWithdrawal\" ORDER BY \"AMSTransactionId\" LIMIT 1", new { txnId });
        }

        /// <summary>
        /// Sets the settled and suspected flags of the batch's AMS transactions and returns them.
        /// </summary>
        public static List<AMSTransactions> UpdateAMSTransactionListByBatchId(long batchId, bool isSettled, bool isSuspect, DateTime? suspectDate)
        {
            // UPDATE with FROM joins ApprovalBatchDetail, so only AMS rows listed under this batch
            // there change, and RETURNING a.* lets Db.Query map the changed rows as the result in
            // one round trip. UpdateDateTime takes the database server's now(). As one statement,
            // every listed row changes or none does; a batch with no detail rows returns an empty
            // list.
            return Db.Query<AMSTransactions>("UPDATE \"AMSTransactions\" a SET \"IsSettled\" = @isSettled, \"IsSuspect\" = @isSuspect, \"SuspectDate\" = @suspectDate, \"BatchId\" = @batchId, \"UpdateDateTime\" = now()"
                + " FROM \"ApprovalBatchDetail\" d WHERE d.\"BatchId\" = @batchId AND a.\"AMSTransactionId\" = d.\"AMSTransactionId\" RETURNING a.*", new { batchId, isSettled, isSuspect, suspectDate });
        }

        public static long SaveAMSTransaction(AMSTransactions transaction)
        {
            return Db.Save<AMSTransactions, long>(transaction, "AMSTransactionId");
        }
    }

    public static class MomoPayAccountDbHelper
    {
        public static MomoPayAccount GetMomoPayAccount(long id)
        {
            return Db.QueryFirst<MomoPayAccount>("SELECT * FROM \"MomoPayAccount\" WHERE \"Id\" = @id", new { id });
        }
    }

    public static class GroupCategoryCodeDbHelper
    {
        public static GroupCategoryCode GetGroupByBankIdAndCategoryCodeId(long bankId, int categoryCodeId)
        {
            // Both bankId and categoryCodeId must match; a category the bank has no row for gives
            // null.
            return Db.QueryFirst<GroupCategoryCode>("SELECT * FROM \"GroupCategoryCode\" WHERE \"BankId\" = @bankId AND \"CategoryCodeId\" = @categoryCodeId", new { bankId, categoryCodeId });
        }
    }

    public static class MomoPayAutoSettelmentTransactionsDbHelper
    {
        public static long SaveAutoSettelmentTransactions(MomoPayAutoSettelmentTransactions transaction)
        {
            return Db.Save<MomoPayAutoSettelmentTransactions, long>(transaction, "Id");
        }
    }

    public static class MomoPayTransactionCommissionDbHelper
    {
        public static long SaveMomoPayTransactionCommission(MomoPayTransactionCommission commission)
        {
            return Db.Save<MomoPayTransactionCommission, long>(commission, "Id");
        }

        public static MomoPayTransactionCommission GetByTransactionId(long transactionId)
        {
            return Db.QueryFirst<MomoPayTransactionCommission>("SELECT * FROM \"MomoPayTransactionCommission\" WHERE \"TransactionId\" = @transactionId", new { transactionId });
        }
    }

    public static class MomoPayCallBackRequestDBHelper
    {
        public static MomoPayCallBackRequest GetMomoPayCallBackRequest(Guid id)
        {
            return Db.QueryFirst<MomoPayCallBackRequest>("SELECT * FROM \"MomoPayCallBackRequest\" WHERE \"IdGuid\" = @id", new { id });
        }

        public static List<MomoPayCallBackRequest> GetCallBackRequestByMerchantRefId(long merchantRefId, int? callBackType = null)
        {
            // A null callBackType matches every type: (5) returns all of merchant 5's requests,
            // (5, 16) only those of type 16.
            return Db.Query<MomoPayCallBackRequest>("SELECT * FROM \"MomoPayCallBackRequest\" WHERE \"MerchantRefId\" = @merchantRefId AND (@callBackType IS NULL OR \"CallBackType\" = @callBackType)", new { merchantRefId, callBackType });
        }

        public static List<MomoPayCallBackRequest> GetCallBackRequestsByStatus(int callBackStatus)
        {
            return Db.Query<MomoPayCallBackRequest>("SELECT * FROM \"MomoPayCallBackRequest\" WHERE \"CallBackStatus\" = @callBackStatus", new { callBackStatus });
        }

        public static Guid SaveMomoPayCallBackRequest(MomoPayCallBackRequest request)
        {
            // Passes IdGuid as the key, so a set Guid that has no row yet is inserted with that
            // same Guid.
            return Db.Save<MomoPayCallBackRequest, Guid>(request, "IdGuid");
        }
    }

    public static class MomoPayRefundTxnDetailsDbHelper
    {
        /// <summary>
        /// One page (DisplayStart, DisplayLength; 0 for all) of the refund details of a master
        /// transaction and of a transaction, when given.
        /// </summary>
        public static List<MomoPayRefundTxnDetails> GetAllMomoPayRefundTxnsDetails(GetAllMomoPayRefundTxnsDetailsModel model)
        {
            // A null filter matches every row. OFFSET skips DisplayStart rows in Id order, and
            // NULLIF turns a DisplayLength of 0 into LIMIT NULL, which PostgreSQL treats as no
            // limit: start 20, length 10 gives rows 21 to 30; start 0, length 0 gives all.
            // PostgreSQL rejects a negative offset or limit.
            return Db.Query<MomoPayRefundTxnDetails>("SELECT * FROM \"MomoPayRefundTxnDetails\" WHERE (@MasterTransactionId IS NULL OR \"MasterTransactionId\" = @MasterTransactionId)"
                + " AND (@TransactionId IS NULL OR \"TransactionId\" = @TransactionId) ORDER BY \"Id\" OFFSET @DisplayStart LIMIT NULLIF(@DisplayLength, 0)", model);
        }

        public static long SaveMomoPayRefundTxnDetails(MomoPayRefundTxnDetails details)
        {
            return Db.Save<MomoPayRefundTxnDetails, long>(details, "Id");
        }
    }

    public static class MomoPayTransferAfterDeliveryStatusDbHelper
    {
        public static MomoPayTransferAfterDeliveryStatus GetByTxnId(long transactionId)
        {
            return Db.QueryFirst<MomoPayTransferAfterDeliveryStatus>("SELECT * FROM \"MomoPayTransferAfterDeliveryStatus\" WHERE \"TransactionId\" = @transactionId", new { transactionId });
        }

        public static List<MomoPayTransferAfterDeliveryStatus> GetMerchantInitialNotSettleTransactions(long merchantRefId)
        {
            // Only rows whose IsSettled is false; a null IsSettled is left out too, since NOT NULL
            // is not true.
            return Db.Query<MomoPayTransferAfterDeliveryStatus>("SELECT * FROM \"MomoPayTransferAfterDeliveryStatus\" WHERE \"MerchantRefId\" = @merchantRefId AND NOT \"IsSettled\"", new { merchantRefId });
        }

        /// <summary>
        /// The merchant's transfers, of one transaction when transactionId is given, held under
        /// one request when holdRequestRefId is given.
        /// </summary>
        public static List<MomoPayTransferAfterDeliveryStatus> solranex_GetTransferRequests(long merchantRefId, long? transactionId, Guid? holdRequestRefId)
        {
            // Each nullable filter applies only when given: (5, null, null) gives all of merchant
            // 5's rows, (5, 12, null) those of transaction 12, and a holdRequestRefId narrows to
            // that hold request.
            return Db.Query<MomoPayTransferAfterDeliveryStatus>("SELECT * FROM \"MomoPayTransferAfterDeliveryStatus\" WHERE \"MerchantRefId\" = @merchantRefId"
                + " AND (@transactionId IS NULL OR \"TransactionId\" = @transactionId) AND (@holdRequestRefId IS NULL OR \"HoldRequestRefId\" = @holdRequestRefId)", new { merchantRefId, transactionId, holdRequestRefId });
        }

        public static long SaveMomoPayTransfetAfterDeliveryStatus(MomoPayTransferAfterDeliveryStatus status)
        {
            return Db.Save<MomoPayTransferAfterDeliveryStatus, long>(status, "Id");
        }
    }

    public static class MomoPaySettelmentAfterDeliveryDbHelper
    {
        public static MomoPaySettelmentAfterDelivery GetByTxnIdAndMerchantRefId(long transactionId, long merchantRefId)
        {
            return Db.QueryFirst<MomoPaySettelmentAfterDelivery>("SELECT * FROM \"MomoPaySettelmentAfterDelivery\" WHERE \"TransactionId\" = @transactionId AND \"MerchantRefId\" = @merchantRefId", new { transactionId, merchantRefId });
        }

        public static long SaveMomoPaySettelmentAfterDelivery(MomoPaySettelmentAfterDelivery settlement)
        {
            return Db.Save<MomoPaySettelmentAfterDelivery, long>(settlement, "Id");
        }
    }

    public static class MomoPayHoldRefundRequestDbHelper
    {
        public static List<MomoPayHoldRefundRequest> GetByMerchantRefIdAndStatus(long merchantRefId, RefundRequestStatus status)
        {
            // Dapper binds the enum as its number, so Pending is sent as 1.
            return Db.Query<MomoPayHoldRefundRequest>("SELECT * FROM \"MomoPayHoldRefundRequest\" WHERE \"MerchantRefId\" = @merchantRefId AND \"Status\" = @status", new { merchantRefId, status });
        }

        public static long SaveMomoPayHoldRefundRequest(MomoPayHoldRefundRequest request)
        {
            return Db.Save<MomoPayHoldRefundRequest, long>(request, "Id");
        }
    }
}
