using System;
using System.Collections.Generic;
using System.Linq;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.TransactionMessages;
using SOLRANEX.DBHelper;
using SOLRANEX.TransactionManagement;
using Xunit;

namespace SOLRANEX.Tests
{
    [Collection("Hosts")]
    public class BackOfficeTests
    {
        private readonly long _merchantRefId = DateTime.Now.Ticks % 1000000000;
        private readonly UserProfile _checker = new UserProfile { UserName = "checker" };

        public BackOfficeTests()
        {
            Db.Save<UserProfile, long>(_checker, "UserId");
        }

        private long Ams(long netAmount, long? txnId = null, bool settled = false)
        {
            var ams = new AMSTransactions { TxnId = txnId ?? DateTime.Now.Ticks, Amount = netAmount, NetAmount = netAmount, MerchantRefID = _merchantRefId, IsSettled = settled, CreateDateTime = DateTime.Now, UpdateDateTime = DateTime.Now };
            return AMSTransactionsDBHelper.SaveAMSTransaction(ams);
        }

        private ApprovalBatch Batch(bool settle, int? parentId, params long[] amsIds)
        {
            var maker = new UserProfile { UserName = "maker", MerchantRefId = _merchantRefId };
            Db.Save<UserProfile, long>(maker, "UserId");
            var batch = new ApprovalBatch { Status = (int)ApprovalBatchStatusEnum.Pending, IsSettle = settle, ParentId = parentId, MakerId = maker.UserId };
            ApprovalBatchDBHelper.SaveApprovalBatch(batch);
            foreach (var amsId in amsIds)
                Db.Save<ApprovalBatchDetail, int>(new ApprovalBatchDetail { BatchId = batch.ID, AMSTransactionId = amsId, StatusId = 1 }, "Id");
            return batch;
        }

        private void Settle(int approvalStatus, params ApprovalBatch[] batches)
        {
            new ManualSettlement { profile = _checker }.ExecuteOperation(new ManualSettlementReq
            {
                BatchIdsList = string.Join(",", batches.Select(b => b.ID)),
                ApprovalStatus = approvalStatus,
                RejectReason = "Not agreed"
            });
        }

        [Fact]
        public void ApprovedSettleBatchIsCompletedWithItsWithdrawalAndARejectedOneKeepsItsReason()
        {
            var settle = Batch(true, null, Ams(2900), Ams(1900));
            var rejected = Batch(true, null, Ams(500));

            Settle((int)ApprovalBatchStatusEnum.Completed, settle);
            Settle((int)ApprovalBatchStatusEnum.Rejected, rejected);

            settle = ApprovalBatchDBHelper.GetApprovalBatch(settle.ID);
            Assert.Equal((int)ApprovalBatchStatusEnum.Completed, settle.Status);
            Assert.Equal(_checker.UserId, settle.CheckerId);
            var withdrawal = AMSTransactionsDBHelper.GetAMSTransaction(settle.AMSId.Value);
            Assert.Equal((-4800L, true, _merchantRefId), (withdrawal.NetAmount.Value, withdrawal.IsWithdrawal, withdrawal.MerchantRefID.Value));
            Assert.Equal(2, Db.Scalar<int>("SELECT COUNT(*) FROM \"AMSTransactions\" WHERE \"BatchId\" = @ID AND \"IsSettled\"", settle));
            rejected = ApprovalBatchDBHelper.GetApprovalBatch(rejected.ID);
            Assert.Equal(((int)ApprovalBatchStatusEnum.Rejected, "Not agreed", (long?)null), (rejected.Status, rejected.RejectReason, rejected.AMSId));
        }

        [Fact]
        public void BatchWithAnAlreadySettledTransactionIsInvalid()
        {
            var batch = Batch(true, null, Ams(1000), Ams(700, settled: true));

            Settle((int)ApprovalBatchStatusEnum.Completed, batch);

            batch = ApprovalBatchDBHelper.GetApprovalBatch(batch.ID);
            Assert.Equal((int)ApprovalBatchStatusEnum.Invalid, batch.Status);
            Assert.Equal("There are some transactions are settled before.", batch.RejectReason);
        }

        [Fact]
        public void SuspectBatchWithARefundLeftOutFailsValidation()
        {
            long txnId = DateTime.Now.Ticks;
            var batch = Batch(false, null, Ams(1000, txnId));
            Ams(-1000, txnId);

            Settle((int)ApprovalBatchStatusEnum.Completed, batch);

            batch = ApprovalBatchDBHelper.GetApprovalBatch(batch.ID);
            Assert.Equal((int)ApprovalBatchStatusEnum.Failed, batch.Status);
            Assert.Equal("There are some transactions have (Refund/Void) not included in batch", batch.RejectReason);
        }

        [Fact]
        public void ChildSuspectBatchLowersItsParentsWithdrawal()
        {
            long suspected = Ams(600);
            var parent = Batch(true, null, Ams(2000), Ams(1000));
            var child = Batch(false, parent.ID, suspected);
            Settle((int)ApprovalBatchStatusEnum.Completed, parent);
            parent = ApprovalBatchDBHelper.GetApprovalBatch(parent.ID);
            Assert.Equal(-3600, AMSTransactionsDBHelper.GetAMSTransaction(parent.AMSId.Value).NetAmount);
            Db.Save<AggAMSTransactions, long>(new AggAMSTransactions { BatchId = child.ID, MerchantRefId = _merchantRefId, Amount = 600 }, "Id");

            Settle((int)ApprovalBatchStatusEnum.Completed, child);

            Assert.Equal((int)ApprovalBatchStatusEnum.Completed, ApprovalBatchDBHelper.GetApprovalBatch(child.ID).Status);
            Assert.True(AMSTransactionsDBHelper.GetAMSTransaction(suspected).IsSuspect);
            Assert.Equal(-3000, AMSTransactionsDBHelper.GetAMSTransaction(parent.AMSId.Value).NetAmount);
            Assert.Equal(parent.AMSId, Db.Scalar<long?>("SELECT \"WithdrawalAMSId\" FROM \"AggAMSTransactions\" WHERE \"BatchId\" = @ID", child));
        }

        [Fact]
        public void SendEmailIsLoggedAndNeedsAnEmailAndATransaction()
        {
            string email = "owner" + _merchantRefId + "@shop.example";

            var response = new LogSendEmail().ExecuteOperation(new LogSendEmailReq { Email = email, TxnId = 42 });

            Assert.Equal(SuccessEnum.Success, response.Success);
            Assert.Equal(42, Db.Scalar<long>("SELECT \"TxnId\" FROM \"SendEmailLogs\" WHERE \"Email\" = @email", new { email }));
            Assert.Throws<SOLRANEXBusinessException>(() => new LogSendEmail().ExecuteOperation(new LogSendEmailReq { Email = " ", TxnId = 42 }));
            Assert.Throws<SOLRANEXBusinessException>(() => new LogSendEmail().ExecuteOperation(new LogSendEmailReq { Email = email }));
        }

        [Fact]
        public void RefundDetailsComeAPageAtATimeAndEmptyWhenThereAreNone()
        {
            var data = new MoMoData("256775000001");
            for (int stage = 1; stage <= 3; stage++)
                MomoPayRefundTxnDetailsDbHelper.SaveMomoPayRefundTxnDetails(new MomoPayRefundTxnDetails { TransactionId = data.Transaction.ID, MerchantRefId = data.Merchant.MerchantRefId, TerminalNodeId = data.Terminal.NodeId, Stage = stage, DateTime = DateTime.Now });

            var page = new FetchMomoPayRefundTransactionsDetails().ExecuteOperation(new FetchMomoPayRefundTransactionDetailsReq { TransactionId = data.Transaction.ID, DisplayStart = 1, DisplayLength = 2 });
            var none = new FetchMomoPayRefundTransactionsDetails().ExecuteOperation(new FetchMomoPayRefundTransactionDetailsReq { TransactionId = -1, DisplayLength = 10 });

            Assert.Equal(new[] { 2, 3 }, page.MomoPayRefundTxnDetails.Select(d => d.Stage));
            Assert.Equal((long)data.Merchant.MerchantId, page.MomoPayRefundTxnDetails[0].MerchantId);
            Assert.Equal((long)data.Terminal.TerminalId, page.MomoPayRefundTxnDetails[0].TerminalId);
            Assert.Equal(2, page.TotalCount);
            Assert.Empty(none.MomoPayRefundTxnDetails);
        }

        [Fact]
        public void BulkDisputesAreAllSaved()
        {
            long txnId = DateTime.Now.Ticks;

            new SaveBulkDispute().ExecuteOperation(new SaveBulkDisputeReq { Disputes = new List<Dispute> { new Dispute { TransactionId = txnId, Reason = "Not received" }, new Dispute { TransactionId = txnId, Reason = "Charged twice" } } });

            Assert.Equal(2, Db.Scalar<int>("SELECT COUNT(*) FROM \"Dispute\" WHERE \"TransactionId\" = @txnId", new { txnId }));
        }
    }
}
