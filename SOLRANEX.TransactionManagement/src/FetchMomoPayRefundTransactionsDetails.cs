/*
 * Closes the generic refund-details fetch over its base request and response types, so the
 * operation can be created with a parameterless constructor.
 */
using SOLRANEX.DBHelper;
using Common.Message.TransactionMessages;
using Framework.Core;
using Framework.Definitions;
using Common.DbPropertyLayer;
using System.Data.SqlClient;
using Framework.Definitions.Transform;

namespace SOLRANEX.TransactionManagement
{
    public class FetchMomoPayRefundTransactionsDetails : FetchMomoPayRefundTransactionsDetails<FetchMomoPayRefundTransactionDetailsReq, FetchMomoPayRefundTransactionDetailsRes>
    {
        public FetchMomoPayRefundTransactionsDetails()
            : base()
        {
        }
    }
}
