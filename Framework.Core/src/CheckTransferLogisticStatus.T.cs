/*
 * Handles one status check for a MoMo logistic-fees transfer. It loads the callback request by
 * ReferenceId and finds its host by HostRefId. Only for a pending TransferLogisticFees request
 * does it query the host, record the outcome on the request and save it. Requests and responses
 * are kept in the base class's Internal and External properties, and a communication log is saved
 * on every path, including when no host call is made.
 */
using System;
using System.Linq;
using System.Net;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message.IntegrationMessages.MOMOPay;
using Common.Message.MoMoPayManagement;
using Newtonsoft.Json;
using SOLRANEX.DBHelper;
using SOLRANEX.HostsCommunicatorEngine;

namespace Framework.Core
{
    /// <summary>
    /// Asks the MoMo host for a logistic-fees transfer's status: a SUCCESSFUL transfer completes
    /// its callback request, an error answer (400, 404, 500) fails it, and any other answer
    /// leaves it pending to run again.
    /// </summary>
    public class CheckTransferLogisticStatus<T, R> : SOLRANEXOperationBase<T, R>
        where T : CheckTransferLogisticReq, new()
        where R : CheckTransferLogisticRes, new()
    {
        public override R ExecuteOperation(T requestParameter)
        {
            var response = new R();
            var commLog = new CommunicationLog { RequestDateTime = DateTime.Now.ToString(), ServiceName = "CheckTransferLogisticStatus" };
            InternalRequest = JsonConvert.SerializeObject(requestParameter);
            // With no stored request the host stays null, nothing is sent, and the response keeps
            // its default Success.
            var callBackRequest = MomoPayCallBackRequestDBHelper.GetMomoPayCallBackRequest(requestParameter.ReferenceId);
            var host = callBackRequest == null ? null : MWServer.Instance.HostsFactory.HostsList.FirstOrDefault(x => x.HostRefId == callBackRequest.HostRefId);
            // A non-null host means callBackRequest was found, so its fields can be read safely
            // here.
            if (host != null && callBackRequest.CallBackType == (long)CallBackType.TransferLogisticFees && callBackRequest.CallBackStatus == (int)CallBackStatus.Pending)
            {
                commLog.MerchantRefId = callBackRequest.MerchantRefId;
                commLog.TerminalNodeId = callBackRequest.TerminalNodeId;
                var configurations = new MOMOPayConfigurations { TransactionType = MOMOPayConstants.MOMOPayTransactionType.CheckTransferDetails, RequestReferenceId = requestParameter.ReferenceId.ToString() };
                ExternalRequest = JsonConvert.SerializeObject(configurations);
                var hostResponse = (MOMOPayExternalRes)host.SendMessage(null, configurations);
                ExternalResponse = JsonConvert.SerializeObject(hostResponse);
                // Only a 200 answer is read as a transfer status. Any other code, or no answer at
                // all, leaves transferStatus null.
                var transferStatus = hostResponse?.ResponseCode == HttpStatusCode.OK ? JsonConvert.DeserializeObject<GetTransferStatusRes>(hostResponse.ResponseStr) : null;

                callBackRequest.ResponseStr = hostResponse?.ResponseStr;
                // IsProcessing is cleared whatever the outcome, so the request can be picked up
                // again when it is run again.
                callBackRequest.IsProcessing = false;
                if (transferStatus?.status == "SUCCESSFUL")
                {
                    callBackRequest.CallBackStatus = (int)CallBackStatus.Completed;
                    MoMoPayCallBackManager.PendingRequests.TryRemove(requestParameter.ReferenceId, out _);
                    response.Success = SuccessEnum.Success;
                }
                else if (hostResponse != null && (hostResponse.ResponseCode == HttpStatusCode.InternalServerError || hostResponse.ResponseCode == HttpStatusCode.BadRequest || hostResponse.ResponseCode == HttpStatusCode.NotFound))
                {
                    callBackRequest.CallBackStatus = (int)CallBackStatus.Failed;
                    MoMoPayCallBackManager.PendingRequests.TryRemove(requestParameter.ReferenceId, out _);
                    response.Success = SuccessEnum.Failed;
                }
                else
                {
                    // CallBackStatus stays Pending here. Timeouts, null answers and codes other
                    // than 400, 404 or 500 all end up in this branch.
                    MoMoPayCallBackManager.ToReRunAgain(requestParameter.ReferenceId, MOMOPayConstants.MOMOPayTransactionType.CheckTransferDetails);
                    response.Success = SuccessEnum.PartialSucceeded;
                }
                // The request is saved after every branch, so ResponseStr, IsProcessing and any
                // new status are written together.
                MomoPayCallBackRequestDBHelper.SaveMomoPayCallBackRequest(callBackRequest);
            }
            InternalResponse = JsonConvert.SerializeObject(response);
            // When nothing was sent, the log is saved without MerchantRefId or TerminalNodeId.
            SaveCommunicationLogsAndExceptionLogs(commLog, out _);
            return response;
        }
    }
}
