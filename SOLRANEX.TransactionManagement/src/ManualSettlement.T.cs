/*
 * Applies a checker's decision to approval batches listed as comma-separated ids, taken in
 * ascending order. Only Pending batches change: a rejection just records the reason, while an
 * approval can end as Failed, Invalid or Completed and updates AMS transactions, aggregate AMS
 * rows, AMS balances and shadow balances for the batch. A settling batch whose parent is missing
 * or not settled also gets one negative withdrawal AMS transaction. Audit rows for these updates
 * are written later by Hangfire jobs that call the public Audit methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SOLRANEX.DBHelper;
using Common.Constants;
using Common.Message.TransactionMessages;
using Framework.Core;
using Framework.Definitions;
using Common.DbPropertyLayer;
using Framework.Manager;
using SOLRANEX.Security;
using Hangfire;
using Framework.Definitions.Transform;
using System.Data;

namespace SOLRANEX.TransactionManagement
{
    public class ManualSettlement<T, R> : TransformOperationBase<T, R>
        where T : ManualSettlementReq, new()
        where R : ManualSettlementRes, new()
    {
        private AMSService amsService = new AMSService();
        protected override void Execute(T requestParameter, R responseParameter)
        {
            // Each id goes through Convert.ToInt32, so an empty or non-numeric entry, such as from
            // "3,,5", throws before any batch is touched.
            var batchIdList = requestParameter.BatchIdsList.Split(',').Select(s => Convert.ToInt32(s)).OrderBy(s => s).ToList();

                    //Perpare Table

                    DataTable merchants = new DataTable("MerchantIDList");

                    // The table has one long column named ID, is made once and is passed to every
                    // suspect-batch check in the loop.
                    merchants.Columns.Add("ID", typeof(long));



            foreach (var approvalBatchId in batchIdList)
            {
                var batch = ApprovalBatchDBHelper.GetApprovalBatch(approvalBatchId);

                // Batches in any other status are skipped and not saved.
                if (batch.Status == (int)ApprovalBatchStatusEnum.Pending)
                {


                    ApprovalBatch parentBatch = null;
                    // The parent is loaded before any change, because its IsSettle and AMSId
                    // decide whether a withdrawal is created and whether the parent's withdrawal
                    // is recalculated.
                    if (batch.ParentId != null)
                    {
                        parentBatch = ApprovalBatchDBHelper.GetApprovalBatch((int)batch.ParentId);
                    }

                    // A rejection changes only the status and reason; no ledger rows are touched,
                    // but the batch is still saved below with the checker.
                    if (requestParameter.ApprovalStatus == (int)ApprovalBatchStatusEnum.Rejected)
                    {
                        batch.Status = (int)ApprovalBatchStatusEnum.Rejected;
                        batch.RejectReason = requestParameter.RejectReason;
                    }
                    else
                    {

                        // Only suspect batches (IsSettle false) get this check, and a failure
                        // keeps them out of the update block below.
                        if (!batch.IsSettle)
                        {
                            bool isValid = ApprovalBatchDBHelper.IsBatchValidToSuspect(merchants, approvalBatchId);
                            if (!isValid)
                            {
                                batch.Status = (int)ApprovalBatchStatusEnum.Failed;
                                batch.RejectReason = "There are some transactions have (Refund/Void) not included in batch";
                            }
                        }
                        // This block runs for settle batches and for suspect batches that passed
                        // the check; it runs the ledger updates whether the batch ends Invalid or
                        // Completed.
                        if (batch.Status == (int)ApprovalBatchStatusEnum.Pending)
                        {

                            // Check Batch is Valid:

                            var isValidBatch = ApprovalBatchDetailDBHelper.UpdateApprovalBatchDetailStatusId(batch.ID);


                            if (isValidBatch.Count > 0)
                            {
                                batch.Status = (int)ApprovalBatchStatusEnum.Invalid;
                                // The reason names settled rows for a settle batch and suspected
                                // rows otherwise.
                                batch.RejectReason = string.Format("There are some transactions are {0} before.", batch.IsSettle == true ? "settled" : "suspected");


                            }
                            else
                            {
                                batch.Status = (int)ApprovalBatchStatusEnum.Completed;
                            }

                            // A settle batch passes true, false and no date; a suspect batch
                            // passes false, true and the current time.
                            var amsList = AMSTransactionsDBHelper.UpdateAMSTransactionListByBatchId(batch.ID, batch.IsSettle, !batch.IsSettle, batch.IsSettle ? null : (DateTime?)DateTime.Now);

                            // Hangfire stores the call with its arguments and runs it later on a
                            // fresh instance, so the audit sees the batch and list as they were at
                            // this point.
                            BackgroundJob.Enqueue(() => AuditAMSTransaction(batch, amsList));

                            var aggAmsList = AggAMSTransactionsDBHelper.UpdateAggAMSTransactionListByBatchId(batch.ID, batch.IsSettle, !batch.IsSettle);

                            // This makes one withdrawal per settled chain: a settling child under
                            // an already settled parent creates none.
                            if (batch.IsSettle && (parentBatch == null || parentBatch.IsSettle != true))
                            {
                                var totalAMSAmountBatch = ApprovalBatchDBHelper.GetTotalAMSAmountByBatchID(batch.ID);



                                var makerProf = UserProfileDBHelper.GetUserProfile((long)batch.MakerId, false);

                                // The withdrawal carries the negated batch total, so a total of
                                // 1500 gives Amount and NetAmount of -1500, booked as settled to
                                // the maker's MerchantRefId.
                                long amsId = AMSTransactionsDBHelper.SaveAMSTransaction(new AMSTransactions
                                {
                                    TxnId = 0,
                                    TransactionTypeId = (int)TransactionTypeEnum.Withdrawal,
                                    Amount = totalAMSAmountBatch * -1,
                                    CRDRType = 0,
                                    MDRCalcValue = 0,
                                    ConvFees = 0,
                                    Tips = 0,
                                    AcqFees = 0,
                                    NetAmount = totalAMSAmountBatch * -1,
                                    CreateDateTime = DateTime.Now,
                                    UpdateDateTime = DateTime.Now,
                                    ConsumerAmount = 0,
                                    MerchantRefID = makerProf.MerchantRefId,
                                    IsSettled = true,
                                    IsWithdrawal = true,
                                    IsSuspect = false
                                });
                                // Kept on the batch so that later child batches can find this
                                // withdrawal through their parent.
                                batch.AMSId = amsId;
                            }

                            var amsBalanceList = AMSBalanceDBHelper.UpdateAMSBalanceListByBatchId(batch.ID);

                            BackgroundJob.Enqueue(() => AuditAMSBalance(amsBalanceList));

                            var shadowBalanceList = ShadowBalanceDBHelper.UpdateShadowBalanceListByBatchId(batch.ID);
                            BackgroundJob.Enqueue(() => AuditShadowBalance(shadowBalanceList));

                        }
                    }
                    // CheckerId comes from profile.UserId, and every Pending batch is saved with
                    // it, whatever its new status.
                    batch.CheckerId = profile.UserId;
                    batch.UpdateDate = DateTime.Now;
                    ApprovalBatchDBHelper.SaveApprovalBatch(batch);
                    // After a suspect child is saved, the parent's withdrawal is reset from the
                    // parent's current total; for example, a total of 1200 makes both amounts
                    // -1200.
                    if (parentBatch != null && parentBatch.AMSId != null)
                    {
                        if(!batch.IsSettle)
                        {
                            var total = ApprovalBatchDBHelper.GetTotalAMSAmountByBatchID(parentBatch.ID);
                            var amsParent = AMSTransactionsDBHelper.GetAMSTransaction((long)parentBatch.AMSId);
                            amsParent.Amount = total * -1;
                            amsParent.NetAmount = total * -1;
                            AMSTransactionsDBHelper.SaveAMSTransaction(amsParent);
                        }

                        AggAMSTransactionsDBHelper.UpdateAggAMSTransactionWithdrawalAMSId(batch.ID);
                    }
                }
            }

        }

        /// <summary>
        /// Writes one plain-text shadow-balance audit row per balance, with OriginalTrxnId 0. Any
        /// error is logged and thrown again, so the background job is reported as failed.
        /// </summary>
        public void AuditShadowBalance(List<ShadowBalance> shadowBalanceList)
        {
            try
            {
                foreach (var balance in shadowBalanceList)
                {
                    ShadowBalanceAuditDBHelper.ShadowBalanceAuditInsert(new ShadowBalanceAudit
                    {
                        AuditMessage = string.Format("Action = ManualSettlement, New Balance = {0}", balance.CurrentBalance),
                        CreateDate = DateTime.Now,
                        MerchantRefId = balance.MerchantRefId,
                        OriginalTrxnId = 0
                    });
                }
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex, 0);
                throw ex;
            }
        }

        /// <summary>
        /// Writes one audit row per AMS balance. The message holding the new balance is encrypted
        /// with RC5DataEncryption before saving, and errors are logged and thrown again.
        /// </summary>
        public void AuditAMSBalance(List<AMSBalance> amsBalanceList)
        {
            try
            {
                foreach (var balance in amsBalanceList)
                {
                    AMSBalanceAuditDBHelper.SaveAMSBalanceLog(new AMSBalanceAudit
                    {
                        AMSBalanceId = balance.AMSBalanceId,
                        CreateDate = DateTime.Now,
                        AuditMessage = RC5DataEncryption.EncryptData(string.Format("Action = ManualSettlement, New Balance = {0}", balance.Balance))
                    });
                }
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex, 0);
                throw ex;
            }
        }

        /// <summary>
        /// Writes one audit row per updated AMS transaction. The encrypted message records the
        /// IsSettled and IsSuspect values from the queued batch, and errors are logged and thrown
        /// again.
        /// </summary>
        public void AuditAMSTransaction(ApprovalBatch batch, List<AMSTransactions> amsList)
        {
            try
            {
                foreach (var ams in amsList)
                {
                    var auditModel = new AMSTransactionsAudit
                    {
                        AMSTxnID = ams.AMSTransactionId,
                        CreateDateTime = DateTime.Now,
                        AuditMessage = RC5DataEncryption.EncryptData(string.Format("Update IsSettled = {0} IsSuspect = {1}", batch.IsSettle, !batch.IsSettle)),
                        TrxnId = ams.TxnId,
                    };
                    AMSTransactionsAuditDBHelper.SaveAMSTransactionAudit(auditModel);

                }
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex, 0);
                throw ex;
            }
        }
    }
}
