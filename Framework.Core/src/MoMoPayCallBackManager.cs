using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Common.Constants;
using Common.Message.MoMoPayManagement;
using Common.Message.MTNRefund;
using Framework.Manager;
using SOLRANEX.DBHelper;
using SOLRANEX.HostsCommunicatorEngine;

namespace Framework.Core
{
    /// <summary>
    /// A request to the MoMo API waiting for its outcome, and what its check needs.
    /// </summary>
    public class PendingRequest
    {
        public DateTime RunTime { get; set; }
        public long CallBackType { get; set; }
        public int CallBackStatus { get; set; }
        public bool IsReturnCallBack { get; set; }
        public int HostId { get; set; }
        public long MerchantRefId { get; set; }
        public int TerminalNodeId { get; set; }
        public long? TransactionId { get; set; }
        public long? MasterTransactionId { get; set; }
        public long TransactionAmount { get; set; }
        public long TransactionDeliveryAmount { get; set; }
        public long TransactionLogisticFees { get; set; }
        public long MerchantBalance { get; set; }
        public long MerchantDebt { get; set; }
        public string MobileNumber { get; set; }
        public string AuthReqId { get; set; }
        public string BaseURL { get; set; }
        public string MomoPayApiUser { get; set; }
        public string MomoPayApiPassword { get; set; }
    }

    /// <summary>
    /// The requests waiting on the MoMo API. A timer runs each due request through the check its
    /// callback type names: the R2P status check, the OVA-to-merchant transfer check or the
    /// logistic transfer check. A check that is not settled yet asks for the request to run again
    /// later (ToReRunAgain); otherwise the request leaves the list. The MoMo callback runs its
    /// request at once. Start takes up the pending callback requests of the database, due after the
    /// re-run delay; a callback naming a request the list does not hold takes them up first.
    /// </summary>
    public static class MoMoPayCallBackManager
    {
        public static readonly TimeSpan ReRunDelay = TimeSpan.FromMinutes(5);
        private static readonly object RunLock = new object();
        private static Timer _timer;

        public static ConcurrentDictionary<Guid, PendingRequest> PendingRequests { get; } = new ConcurrentDictionary<Guid, PendingRequest>();

        public static void Start()
        {
            LoadPendingRequests();
            _timer = _timer ?? new Timer(_ => RunDueRequests(), null, TimeSpan.Zero, TimeSpan.FromMinutes(1));
        }

        public static void LoadPendingRequests()
        {
            var checkedTypes = new[] { (long)CallBackType.MerchantToOVA, (long)CallBackType.InitiateTransferToMerchant, (long)CallBackType.TransferLogisticFees };
            foreach (var request in MomoPayCallBackRequestDBHelper.GetCallBackRequestsByStatus((int)CallBackStatus.Pending).Where(r => checkedTypes.Contains(r.CallBackType)))
            {
                PendingRequests.TryAdd(request.IdGuid, new PendingRequest
                {
                    RunTime = DateTime.Now.Add(ReRunDelay),
                    CallBackType = request.CallBackType,
                    CallBackStatus = request.CallBackStatus,
                    HostId = MWServer.Instance.HostsFactory.HostsList.FirstOrDefault(h => h.HostRefId == request.HostRefId)?.HostID ?? 0,
                    MerchantRefId = request.MerchantRefId.GetValueOrDefault(),
                    TerminalNodeId = request.TerminalNodeId.GetValueOrDefault(),
                    TransactionId = request.TransactionId,
                    MasterTransactionId = request.MasterTransactionId,
                    TransactionAmount = request.TransactionAmount,
                    MerchantBalance = request.MerchantBalance.GetValueOrDefault(),
                    MerchantDebt = request.MerchantDebt.GetValueOrDefault(),
                    MobileNumber = request.MobileNumber,
                    AuthReqId = request.AuthReqId,
                    MomoPayApiUser = request.MomoPayApiUser,
                    MomoPayApiPassword = request.MomoPayApiPassword
                });
            }
        }

        /// <summary>
        /// Schedules the request to run again, for the MoMo transaction type given, after the
        /// re-run delay.
        /// </summary>
        public static void ToReRunAgain(Guid id, int transactionType)
        {
            if (PendingRequests.TryGetValue(id, out PendingRequest request))
            {
                request.RunTime = DateTime.Now.Add(ReRunDelay);
                LogManager.LogMessage(string.Format("MoMo request {0} runs again at {1} for transaction type {2}", id, request.RunTime, transactionType), 0);
            }
        }

        /// <summary>
        /// The callback names its request by externalId (the request's id) or auth_req_id; that
        /// request is marked called back and runs now.
        /// </summary>
        public static void SetIsReturnCallBack(MoMoPayCallBackReq callBack)
        {
            Func<KeyValuePair<Guid, PendingRequest>, bool> named = p => p.Key.ToString() == callBack.externalId || (callBack.auth_req_id != null && p.Value.AuthReqId == callBack.auth_req_id);
            if (!PendingRequests.Any(named))
                LoadPendingRequests();
            var pending = PendingRequests.FirstOrDefault(named);
            if (pending.Value == null)
                return;
            pending.Value.IsReturnCallBack = true;
            pending.Value.RunTime = DateTime.Now;
            RunDueRequests();
        }

        public static void RunDueRequests()
        {
            lock (RunLock)
            {
                foreach (var pending in PendingRequests.Where(p => p.Value.RunTime <= DateTime.Now).ToList())
                {
                    pending.Value.RunTime = DateTime.MaxValue;
                    try
                    {
                        Run(pending.Key, pending.Value);
                    }
                    catch (Exception ex)
                    {
                        LogManager.LogException(ex);
                        pending.Value.RunTime = DateTime.Now.Add(ReRunDelay);
                    }
                    if (pending.Value.RunTime == DateTime.MaxValue)
                        PendingRequests.TryRemove(pending.Key, out _);
                }
            }
        }

        private static void Run(Guid id, PendingRequest request)
        {
            switch ((CallBackType)request.CallBackType)
            {
                case CallBackType.MerchantToOVA:
                    new MTNR2PMerchantToOVAStatusService<MTNR2PMerchantToOVAStatusReq, MTNR2PMerchantToOVAStatusRes>().ExecuteOperation(new MTNR2PMerchantToOVAStatusReq
                    {
                        Id = id,
                        MerchantRefId = request.MerchantRefId,
                        TerminalNodeId = request.TerminalNodeId,
                        TransactionId = request.TransactionId.GetValueOrDefault(),
                        HostId = request.HostId,
                        MomoPayApiUser = request.MomoPayApiUser,
                        MomoPayApiPassword = request.MomoPayApiPassword,
                        MerchantDebt = request.MerchantDebt
                    });
                    break;
                case CallBackType.InitiateTransferToMerchant:
                    new CheckTransferFromOVAToMerchantService<ChkTransferFromOVAToMerchantReq, ChkTransferFromOVAToMerchantRes>().ExecuteOperation(new ChkTransferFromOVAToMerchantReq
                    {
                        ReferenceId = id,
                        MerchantRefId = request.MerchantRefId,
                        TerminalNodeId = request.TerminalNodeId,
                        TransactionId = request.TransactionId.GetValueOrDefault()
                    });
                    break;
                case CallBackType.TransferLogisticFees:
                    new CheckTransferLogisticStatus().ExecuteOperation(new CheckTransferLogisticReq { ReferenceId = id });
                    break;
            }
        }
    }
}
