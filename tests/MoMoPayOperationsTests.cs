/*
 * Runs the MoMo Pay operations against bank 1's MoMo host with fresh MoMoData merchants, then
 * checks the rows and callbacks they leave. Each outgoing request shows up as a new key in the
 * shared MoMoPayCallBackManager.PendingRequests. The tests find it by comparing the keys before
 * and after a call, then complete it by feeding a callback to SetIsReturnCallBack. Tests that add
 * a host to the shared HostsList, or a pending entry, take it out again in finally so later tests
 * see them as before.
 */
using System;
using System.Linq;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.Framework.core;
using Common.Message.MoMoPayManagement;
using Common.Message.MTNRefund;
using Framework.Core;
using Framework.Core.BackgroundJobs;
using Hangfire;
using SOLRANEX.DBHelper;
using SOLRANEX.HostsCommunicatorEngine;
using Xunit;

namespace SOLRANEX.Tests
{
    /// <summary>
    /// xUnit runs the tests of one collection one at a time, which the key comparison on the shared
    /// PendingRequests relies on.
    /// </summary>
    [Collection("Hosts")]
    public class MoMoPayOperationsTests
    {
        /// <summary>
        /// First throws if no MoMoPay-format host of bank 1 is loaded.
        /// </summary>
        private static HostsCommunicator MoMoHost => MWServer.Instance.HostsFactory.HostsList.First(h => h.MessageFormat == MessageFormat.MomoPayType && h.BankId == 1);

        /// <summary>
        /// Returns the id of the one request R2PMerchantToOVA queued; Single throws if the call
        /// queued none or more than one. The merchant's still-unsettled held transfers are read
        /// just before the call and passed to it.
        /// </summary>
        private static Guid RequestToPay(MoMoData data, long balance, long debt)
        {
            var before = MoMoPayCallBackManager.PendingRequests.Keys.ToList();
            new MomoPayR2PMerchantToOVA().R2PMerchantToOVA(data.Merchant.MerchantRefId, data.Terminal.NodeId, null, data.Transaction.ID, balance, debt,
                MomoPayTransferAfterDeliveryStatusDbHelper.GetMerchantInitialNotSettleTransactions(data.Merchant.MerchantRefId));
            return MoMoPayCallBackManager.PendingRequests.Keys.Except(before).Single();
        }

        [Fact]
        public void AddAutoSettlementSchedulesTheTransactionAndItsCommissionButNotForAMasterAccount()
        {
            var merchant = new MoMoData("256773000001");
            var master = new MoMoData("256773000002", master: true);
            var noAccount = new MoMoData("256773000012");
            Db.Execute("UPDATE \"Merchant\" SET \"MomoPayAccountId\" = NULL WHERE \"MerchantRefId\" = @MerchantRefId", noAccount.Merchant);
            var operation = new AddAutoSettlementTxnService<AddAutoSettlementTransactionServiceReq, AddAutoSettlementTransactionServiceRes>();

            operation.ExecuteOperation(new AddAutoSettlementTransactionServiceReq { MerchantRefId = merchant.Merchant.MerchantRefId, TransactionId = merchant.Transaction.ID, MomoPayCommissionAmount = 150 });
            operation.ExecuteOperation(new AddAutoSettlementTransactionServiceReq { MerchantRefId = master.Merchant.MerchantRefId, TransactionId = master.Transaction.ID, MomoPayCommissionAmount = 150 });
            operation.ExecuteOperation(new AddAutoSettlementTransactionServiceReq { MerchantRefId = noAccount.Merchant.MerchantRefId, TransactionId = noAccount.Transaction.ID });

            // The merchant's transaction gets a schedule row with a settlement date in the future
            // and its commission of 150 is stored. The master account's transaction gets no
            // schedule row.
            Assert.Equal(1, Db.Scalar<int>("SELECT COUNT(*) FROM \"MomoPayAutoSettelmentTransactions\" WHERE \"TransactionId\" = @ID AND \"SettelmentDate\" > now()", merchant.Transaction));
            Assert.Equal(150, MomoPayTransactionCommissionDbHelper.GetByTransactionId(merchant.Transaction.ID).CommissionAmount);
            Assert.Equal(0, Db.Scalar<int>("SELECT COUNT(*) FROM \"MomoPayAutoSettelmentTransactions\" WHERE \"TransactionId\" = @ID", master.Transaction));
        }

        [Fact]
        public void AuthorizeMerchantForRefundLeavesAPendingRequestAndRefusesNonMoMoMerchantsAndUnknownTransactions()
        {
            var data = new MoMoData("256773000003");
            var operation = new MoMoPayAuthorizeMerchantForRefund();
            // The same request is reused below with BankId, TransactionId and Merchant changed one
            // at a time, so each later call carries every earlier change.
            var request = new MoMoPayAuthorizeMerchantForRefundReq { Merchant = data.Merchant, Terminal = data.Terminal, BankId = 1, TransactionId = data.Transaction.ID, TransactionAmount = 4000 };

            var response = operation.ExecuteOperation(request);

            Assert.True(response.Sucess);
            // ReferenceId is the Guid of the callback row the call saved; that row holds the auth
            // request id and stays pending in the manager.
            var callBack = MoMoData.CallBack(Guid.Parse(response.ReferenceId));
            Assert.Equal((long)CallBackType.GetRefundAccessToken, callBack.CallBackType);
            Assert.False(string.IsNullOrEmpty(callBack.AuthReqId));
            Assert.True(MoMoPayCallBackManager.PendingRequests.ContainsKey(callBack.IdGuid));

            // A host that gives no reply: the refund's first stage fails.
            var unreachable = new MoMoPayCommunicator { HostID = 9198, BankId = 8, MessageFormat = MessageFormat.ISO_TYPE_MoMoPay, ServerIP = "http://127.0.0.1:9199/", ConnectionTimeout = 2000 };
            // Setting request.BankId to 8 points the next call at this host's bank. The finally
            // removes the host even when the assertion fails, while request keeps BankId 8 for the
            // calls after it.
            MWServer.Instance.HostsFactory.HostsList.Add(unreachable);
            request.BankId = 8;
            try { Assert.False(operation.ExecuteOperation(request).Sucess); }
            finally { MWServer.Instance.HostsFactory.HostsList.Remove(unreachable); }

            // With BankId still 8, an unknown transaction id gives a business exception, and a
            // merchant flagged as not MoMo Pay gives a system exception.
            request.TransactionId = -1;
            Assert.Throws<SOLRANEXBusinessException>(() => operation.ExecuteOperation(request));
            request.Merchant = new Merchant { MerchantRefId = data.Merchant.MerchantRefId, IsMoMoPay = false };
            Assert.Throws<SOLRANEXSystemException>(() => operation.ExecuteOperation(request));
        }

        /// <summary>
        /// ORDER BY 1 sorts by TxnId, so the withdrawn transactions compare in ascending id order.
        /// </summary>
        private const string Withdrawals = "SELECT \"TxnId\" FROM \"AMSTransactions\" WHERE \"MerchantRefID\" = @MerchantRefId AND \"IsWithdrawal\" ORDER BY 1";

        [Fact]
        public void RequestToPayAsksForTheDebtAndASuccessfulStatusSettlesIt()
        {
            var data = new MoMoData("256773000004");
            var second = data.AddTransaction();

            // With a balance of 2000 and a debt of 5000, the merchant is asked for the rest: 3000
            // in minor units, which the host request shows as amount 30.
            var id = RequestToPay(data, 2000, 5000);
            // A SUCCESSFUL callback for the request's externalId completes it and removes it from
            // PendingRequests.
            MoMoPayCallBackManager.SetIsReturnCallBack(new MoMoPayCallBackReq { externalId = id.ToString(), status = "SUCCESSFUL" });

            var callBack = MoMoData.CallBack(id);
            Assert.Equal(3000, callBack.TransactionAmount);
            Assert.Equal((long)CallBackType.MerchantToOVA, callBack.CallBackType);
            Assert.Equal((int)CallBackStatus.Completed, callBack.CallBackStatus);
            Assert.Contains("\"amount\":\"30\"", callBack.ResponseStr);
            Assert.False(MoMoPayCallBackManager.PendingRequests.ContainsKey(id));
            // Settling adds one more transaction of 3000 for the merchant, the only one with an ID
            // above the second fixture transaction.
            Assert.Equal(3000, Db.Scalar<long>("SELECT \"Amount\" FROM \"Transaction\" WHERE \"MerchantRefId\" = @MerchantRefId AND \"ID\" > @ID", new { data.Merchant.MerchantRefId, second.ID }));
            Assert.True(MomoPayTransferAfterDeliveryStatusDbHelper.GetByTxnId(data.Transaction.ID).IsSettled);
            // Each held transfer's own AMS entry is withdrawn, once.
            Assert.Equal(new[] { data.Transaction.ID, second.ID }, Db.Query<long>(Withdrawals, data.Merchant));
        }

        [Fact]
        public void AFailedRequestToPaySettlesTheDebtFromTheBalance()
        {
            // The mobile number ends in 0, so the merchant's request to pay fails.
            var data = new MoMoData("256773000010");

            var id = RequestToPay(data, 1000, 4000);
            MoMoPayCallBackManager.SetIsReturnCallBack(new MoMoPayCallBackReq { externalId = id.ToString(), status = "FAILED" });

            // After the FAILED callback, the whole debt of 4000 is withdrawn from the balance as
            // one negative AMS entry. The refund detail row of stage 9 is marked as settled from
            // balance.
            Assert.Equal((int)CallBackStatus.Failed, MoMoData.CallBack(id).CallBackStatus);
            Assert.Equal(-4000, Db.Scalar<long>("SELECT \"Amount\" FROM \"AMSTransactions\" WHERE \"MerchantRefID\" = @MerchantRefId AND \"IsWithdrawal\"", data.Merchant));
            Assert.Equal((int)RefundTransactionStatus.SettledFromBalance, Db.Scalar<int>("SELECT \"Status\" FROM \"MomoPayRefundTxnDetails\" WHERE \"TransactionId\" = @ID AND \"Stage\" = 9", data.Transaction));
        }

        [Fact]
        public void SettlingWithOVAWithdrawsFromTheBalanceOrAsksTheMerchantToPayTheRest()
        {
            var data = new MoMoData("256773000005");
            var monitoring = JobStorage.Current.GetMonitoringApi();
            var request = new SettleMerchantWithOVAReq { MerchantRefId = data.Merchant.MerchantRefId, TerminalNodeId = data.Terminal.NodeId, TransactionId = data.Transaction.ID, MerchantBalance = 5000, MerchantDebt = 2000 };

            // In the first call the debt of 2000 fits the balance of 5000 and is withdrawn as a
            // type 999 entry. In the second, the debt of 7000 exceeds the balance, so nothing more
            // is withdrawn and a Hangfire job for R2PMerchantToOVA is enqueued instead.
            new SettleMerchantWithOVAService().ExecuteOperation(request);
            request.MerchantDebt = 7000;
            new SettleMerchantWithOVAService().ExecuteOperation(request);

            Assert.Equal(-2000, Db.Scalar<long>("SELECT SUM(\"Amount\") FROM \"AMSTransactions\" WHERE \"MerchantRefID\" = @MerchantRefId AND \"IsWithdrawal\" AND \"TransactionTypeId\" = 999", data.Merchant));
            // One request to pay for this merchant among the queued jobs: the second call's.
            var requestsToPay = monitoring.EnqueuedJobs("default", 0, (int)monitoring.EnqueuedCount("default"))
                .Where(j => j.Value.Job?.Method.Name == "R2PMerchantToOVA" && Equals(j.Value.Job.Args[0], data.Merchant.MerchantRefId));
            // Args[0] is the merchant and Args[5] the debt, in the argument order of the call in
            // RequestToPay. Assert.Single fails if the merchant has no queued request or more than
            // one.
            Assert.Equal(7000L, Assert.Single(requestsToPay).Value.Job.Args[5]);
        }

        [Fact]
        public void DeliveryAndLogisticTransfersAreCheckedAndCompleted()
        {
            var data = new MoMoData("256773000006");
            var second = data.AddTransaction();
            var before = MoMoPayCallBackManager.PendingRequests.Keys.ToList();

            // Each transfer queues one pending request through bank 1's MoMo host: 9500 for
            // delivery and 300 for logistic fees.
            MomoPayShared.TransferDeliveryAmount(data.Settlement, MoMoHost.HostID, 9500);
            MomoPayShared.TransferLogisticFees(data.Settlement, MoMoHost.HostID, 300);
            var ids = MoMoPayCallBackManager.PendingRequests.Keys.Except(before).ToList();
            // Both of the merchant's transfers are held under the delivery transfer.
            Db.Execute("UPDATE \"MomoPayTransferAfterDeliveryStatus\" SET \"HoldRequestRefId\" = @id WHERE \"MerchantRefId\" = @MerchantRefId",
                new { id = ids.Single(i => MoMoData.CallBack(i).CallBackType == (long)CallBackType.InitiateTransferToMerchant), data.Merchant.MerchantRefId });
            // The callbacks carry no status; both requests still end up Completed.
            foreach (var id in ids)
                MoMoPayCallBackManager.SetIsReturnCallBack(new MoMoPayCallBackReq { externalId = id.ToString() });

            // Ordering by CallBackType puts the delivery transfer first, so callBacks[0] is the
            // hold request both held transfers point at.
            var callBacks = ids.Select(MoMoData.CallBack).OrderBy(c => c.CallBackType).ToList();
            Assert.Equal(new[] { (long)CallBackType.InitiateTransferToMerchant, (long)CallBackType.TransferLogisticFees }, callBacks.Select(c => c.CallBackType));
            Assert.All(callBacks, c => Assert.Equal((int)CallBackStatus.Completed, c.CallBackStatus));
            Assert.Equal(callBacks[0].IdGuid, MomoPayTransferAfterDeliveryStatusDbHelper.GetByTxnId(second.ID).HoldRequestRefId);
            // Completing the hold request withdraws the AMS entries of both of the merchant's
            // transactions.
            Assert.Equal(new[] { data.Transaction.ID, second.ID }, Db.Query<long>(Withdrawals, data.Merchant));
        }

        [Fact]
        public void ALogisticTransferCheckWithoutHostReplyRunsAgain()
        {
            var data = new MoMoData("256773000007");
            // HostRefId 9199 links the callback row saved below to this host, and the 2000 ms
            // timeout bounds the wait for its reply.
            var unreachable = new MoMoPayCommunicator { HostID = 9199, HostRefId = 9199, BankId = 9, MessageFormat = MessageFormat.MomoPayType, ServerIP = "http://127.0.0.1:9199/", ConnectionTimeout = 2000 };
            MWServer.Instance.HostsFactory.HostsList.Add(unreachable);
            var id = Guid.NewGuid();
            MomoPayCallBackRequestDBHelper.SaveMomoPayCallBackRequest(new MomoPayCallBackRequest { IdGuid = id, CallBackType = (long)CallBackType.TransferLogisticFees, CallBackStatus = (int)CallBackStatus.Pending, HostRefId = 9199, MerchantRefId = data.Merchant.MerchantRefId });
            // The entry is due now, so RunDueRequests picks it up on its first pass.
            MoMoPayCallBackManager.PendingRequests[id] = new PendingRequest { RunTime = DateTime.Now, CallBackType = (long)CallBackType.TransferLogisticFees };

            try
            {
                MoMoPayCallBackManager.RunDueRequests();

                Assert.Equal((int)CallBackStatus.Pending, MoMoData.CallBack(id).CallBackStatus);
                // Without a reply, the row stays pending and the entry's RunTime moves later
                // instead of the entry being dropped.
                Assert.True(MoMoPayCallBackManager.PendingRequests[id].RunTime > DateTime.Now);
                // Put off by the check itself (ToReRunAgain), not by the manager's catch of an exception.
                Assert.Equal(1, Db.Scalar<int>("SELECT COUNT(*) FROM \"MessageLog\" WHERE \"Message\" LIKE @m", new { m = "MoMo request " + id + " runs again at %" }));
            }
            finally
            {
                // TryRemove and Remove undo the shared state even when an assertion fails.
                MoMoPayCallBackManager.PendingRequests.TryRemove(id, out _);
                MWServer.Instance.HostsFactory.HostsList.Remove(unreachable);
            }
        }

        [Fact]
        public void MerchantInfoNamesTheHolderOfTheMerchantsMoMoAccount()
        {
            var known = new MoMoData("256773000008");
            var unknown = new MoMoData("256773000020");

            // The known merchant's account holder comes back with the mobile number as FamilyName.
            // The other merchant's number ends in 0, and its lookup reports
            // ACCOUNTHOLDER_NOT_FOUND.
            var info = new GetMoMoPayMerchantInfo().ExecuteOperation(new GetMoMoPayMerchantInfoReq { MerchantRefId = known.Merchant.MerchantRefId });
            var notFound = new GetMoMoPayMerchantInfo().ExecuteOperation(new GetMoMoPayMerchantInfoReq { MerchantRefId = unknown.Merchant.MerchantRefId });

            Assert.True(info.Success);
            Assert.Equal("256773000008", info.FamilyName);
            Assert.False(notFound.Success);
            Assert.Contains("ACCOUNTHOLDER_NOT_FOUND", notFound.Message);
        }

        [Fact]
        public void ResetPasswordCompletesASentRequestOnly()
        {
            var data = new MoMoData("256773000009");
            // Authorizing for refund creates the pending callback whose auth request id the reset
            // request reuses; TransactionAmount is left at 0.
            var authorized = new MoMoPayAuthorizeMerchantForRefund().ExecuteOperation(new MoMoPayAuthorizeMerchantForRefundReq { Merchant = data.Merchant, Terminal = data.Terminal, BankId = 1, TransactionId = data.Transaction.ID });
            var callBack = MoMoData.CallBack(Guid.Parse(authorized.ReferenceId));
            var request = new GetMoMoPayResetPasswordReq { Id = callBack.IdGuid, HostId = MoMoHost.HostID, MobileNumber = "256773000009", auth_req_id = callBack.AuthReqId, FBToken = "token-" + callBack.IdGuid };
            // Taking the request out of PendingRequests keeps the manager from running it on its
            // own, so only the two calls below act on it.
            MoMoPayCallBackManager.PendingRequests.TryRemove(callBack.IdGuid, out _);

            // The first call completes the request; the second finds it already completed and
            // fails.
            Assert.True(new MoMoPayAuthorizeForResetPassword().ExecuteOperation(request).Success);
            Assert.False(new MoMoPayAuthorizeForResetPassword().ExecuteOperation(request).Success);

            callBack = MoMoData.CallBack(callBack.IdGuid);
            Assert.Equal((int)CallBackStatus.Completed, callBack.CallBackStatus);
            Assert.Contains("PASSWORD_RESET", callBack.ResponseStr);
            // The push service's answer for the token, once: the second call finds the request completed.
            var pushAnswers = Db.Query<string>("SELECT \"Message\" FROM \"MessageLog\" WHERE \"Message\" LIKE @m", new { m = "Push Notification Response for " + request.FBToken + ":%" });
            // The push reply is logged exactly once, with one success and no failure.
            Assert.Contains("\"success\":1,\"failure\":0,\"results\":[{\"message_id\":\"0:", Assert.Single(pushAnswers));
        }
    }
}
