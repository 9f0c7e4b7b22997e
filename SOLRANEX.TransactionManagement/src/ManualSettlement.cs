/*
 * Fixes ManualSettlement to ManualSettlementReq and ManualSettlementRes, so the operation can be
 * built with a parameterless constructor.
 */
using SOLRANEX.DBHelper;
using Common.Message.TransactionMessages;
using Framework.Core;
using Framework.Definitions;
using Common.DbPropertyLayer;
using Framework.Manager;
using SOLRANEX.Security;
using Hangfire;
using Framework.Definitions.Transform;

namespace SOLRANEX.TransactionManagement
{
    public class ManualSettlement : ManualSettlement<ManualSettlementReq, ManualSettlementRes>
    {
        public ManualSettlement()
            : base()
        {
        }
    }
}
