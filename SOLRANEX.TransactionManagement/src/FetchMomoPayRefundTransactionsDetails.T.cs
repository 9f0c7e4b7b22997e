/*
 * Builds the response for a query of MomoPay refund transaction details. The request's ids and
 * paging values go into a query model, the database helper returns the matching rows, and each row
 * is mapped to a view model. MerchantId and TerminalId come from the request when it sets them;
 * otherwise they are looked up for each row. The response list is never null: with no rows it is
 * empty and TotalCount is 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SOLRANEX.DBHelper;
using Common.Message.TransactionMessages;
using Framework.Core;
using Framework.Definitions;
using Common.DbPropertyLayer;
using System.Data.SqlClient;
using Framework.Definitions.Transform;

namespace SOLRANEX.TransactionManagement
{
    public class FetchMomoPayRefundTransactionsDetails<T, R> : TransformOperationBase<T, R>
        where T : FetchMomoPayRefundTransactionDetailsReq, new()
        where R : FetchMomoPayRefundTransactionDetailsRes, new()
    {
        public override R ExecuteOperation(T request)
        {
            var fetchMomoPayRefundTxnDetailsRes = new R();
            var getAllMomoPayRefundTxnsDetailsModel = new GetAllMomoPayRefundTxnsDetailsModel
            {
                MasterTransactionId = request.MasterTransactionId,
                TransactionId = request.TransactionId,
                DisplayLength = request.DisplayLength,
                DisplayStart = request.DisplayStart
            };

            // Only the two ids and the paging window are passed to the query; the request's
            // MerchantId and TerminalId do not filter the rows here.
            var momoPayRefundTxnDetailsList = MomoPayRefundTxnDetailsDbHelper.GetAllMomoPayRefundTxnsDetails(getAllMomoPayRefundTxnsDetailsModel);

            // A null result and an empty result both fail this test, so both take the else branch
            // and give an empty list.
            if (momoPayRefundTxnDetailsList?.Any() == true)
            {
                fetchMomoPayRefundTxnDetailsRes.MomoPayRefundTxnDetails = new List<MomoPayRefundTransactionDetailsViewModel>();

                foreach (var entity in momoPayRefundTxnDetailsList)
                {
                    var viewModel = new MomoPayRefundTransactionDetailsViewModel
                    {
                        DateTime = entity.DateTime,
                        Id = entity.Id,
                        TransactionId = entity.TransactionId,
                        MasterTransactionId = entity.MasterTransactionId,
                        MerchantId = request.MerchantId ?? long.Parse(MerchantDBHelper.GetMerchant(entity.MerchantRefId, false)?.MerchantId.ToString()),
                        MerchantRefId = entity.MerchantRefId,
                        TerminalId = request.TerminalId ?? long.Parse(TerminalDBHelper.GetTerminal(entity.TerminalNodeId)?.TerminalId.ToString()),
                        Reason = entity.Reason,
                        Stage = entity.Stage,
                        Status = entity.Status,
                        TerminalNodeId = entity.TerminalNodeId,
                        TransactionAmount = entity.TransactionAmount,
                        TransactionDeliveryAmount = entity.TransactionDeliveryAmount,
                        TransactionLogisticFees = entity.TransactionLogisticFees,
                    };

                    fetchMomoPayRefundTxnDetailsRes.MomoPayRefundTxnDetails.Add(viewModel);
                }

                // The count is the number of rows this query returned, so 10 rows mapped give
                // TotalCount 10.
                fetchMomoPayRefundTxnDetailsRes.TotalCount = momoPayRefundTxnDetailsList.Count;
            }
            else
            {
                fetchMomoPayRefundTxnDetailsRes.MomoPayRefundTxnDetails = new List<MomoPayRefundTransactionDetailsViewModel>();
                fetchMomoPayRefundTxnDetailsRes.TotalCount = 0;
            }

            return fetchMomoPayRefundTxnDetailsRes;
        }
    }
}
