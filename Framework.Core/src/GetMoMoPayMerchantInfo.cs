/*
 * Binds the generic GetMoMoPayMerchantInfo operation to its concrete request and response message
 * types so it needs no type arguments.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message.IntegrationMessages.MOMOPay;
using Common.Message.MoMoPayManagement;
using Newtonsoft.Json;
using SOLRANEX.DBHelper;
using SOLRANEX.HostsCommunicatorEngine;

namespace Framework.Core
{
    public class GetMoMoPayMerchantInfo : GetMoMoPayMerchantInfo<GetMoMoPayMerchantInfoReq, GetMoMoPayMerchantInfoRes>
    {

    }
}
