/*
 * Closes the generic SaveBulkDispute operation over SaveBulkDisputeReq and SaveBulkDisputeRes, so
 * it can be created without type arguments.
 */
using SOLRANEX.DBHelper;
using Common.Message.TransactionMessages;
using Framework.Core;
using Framework.Definitions;
using Common.DbPropertyLayer;
using System.Data.SqlClient;
using Framework.Definitions.Transform;
using System.Data.Entity;
using Framework.Manager;
using SOLRANEX.Security;

namespace SOLRANEX.TransactionManagement
{
    public class SaveBulkDispute : SaveBulkDispute<SaveBulkDisputeReq, SaveBulkDisputeRes>
    {
        public SaveBulkDispute()
            : base()
        {
        }
    }
}
