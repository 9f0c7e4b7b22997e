/*
 * Exercises the PayLink service in xunit tests: WhatsApp QR generation, a reset-password
 * authorization, merchant info lookup, a MoMo callback, and a check of its public methods against
 * the IPayLink contract. Tests build their merchant, terminal and transaction through MoMoData.
 * Some then take a request id out of MoMoPayCallBackManager.PendingRequests, a static dictionary
 * shared across tests, remove that entry, and pass the id to the service.
 */
using System;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using Common.Constants;
using Common.Exceptions;
using Common.Message.CubeMessages.PayLink;
using Common.Message.MoMoPayManagement;
using Framework.Core;
using Framework.Core.BackgroundJobs;
using SOLRANEX.DBHelper;
using SOLRANEX.Services.Interfaces.PayLink;
using SOLRANEX.Services.PayLink;
using Xunit;

namespace SOLRANEX.Tests
{
    /// <summary>
    /// Sharing the "Hosts" collection gives these tests its collection fixture and keeps them from
    /// running in parallel with other classes in that collection.
    /// </summary>
    [Collection("Hosts")]
    public class PayLinkServiceTests
    {
        /// <summary>
        /// xunit creates a new class instance for each Fact, so every test gets its own service.
        /// </summary>
        private readonly PayLinkService _service = new PayLinkService();

        [Fact]
        public void GenerateQRWhatsAppAnswersAnImageOrRefusesAZeroAmount()
        {
            // Ticks modulo 100000000 give up to eight digits between "2568" and "1"; ticks ending
            // in 12345678 yield "2568123456781". Leading zeros are dropped, so the length can
            // vary.
            var data = new MoMoData("2568" + DateTime.Now.Ticks % 100000000 + "1");

            var response = _service.GenerateQRWhatsApp(new GenerateQRWhatsAppReq { MobileNumber = data.Merchant.MobileNumber, Amount = 1000, CurrencyId = 818 });

            Assert.True(response.Success);
            // Convert.FromBase64String throws on malformed text, so this also checks that QRImage
            // is valid base64.
            Assert.NotEmpty(Convert.FromBase64String(response.QRImage));
            // With Amount left unset it keeps its default of zero.
            Assert.Throws<SOLRANEXSystemException>(() => _service.GenerateQRWhatsApp(new GenerateQRWhatsAppReq { MobileNumber = data.Merchant.MobileNumber, CurrencyId = 818 }));
        }

        [Fact]
        public void ResetPasswordAndMerchantInfoRunTheirOperations()
        {
            var data = new MoMoData("256776000001");
            var authorized = new MoMoPayAuthorizeMerchantForRefund().ExecuteOperation(new MoMoPayAuthorizeMerchantForRefundReq { Merchant = data.Merchant, Terminal = data.Terminal, BankId = 1, TransactionId = data.Transaction.ID });
            // ReferenceId from the authorization is parsed as the Guid that keys the callback
            // record.
            var callBack = MoMoData.CallBack(Guid.Parse(authorized.ReferenceId));
            MoMoPayCallBackManager.PendingRequests.TryRemove(callBack.IdGuid, out _);

            // No redirect to a site other than the request's base URL (it has none here).
            _service.MoMoPayAuthorizeForResetPassword(new GetMoMoPayResetPasswordReq { Id = callBack.IdGuid, HostId = 1, auth_req_id = callBack.AuthReqId, CallBackURL = "http://elsewhere.example/" });
            var info = _service.MoMoPayGetMerchantInfo(new GetMoMoPayMerchantInfoReq { MerchantRefId = data.Merchant.MerchantRefId });

            // The record is reloaded by id to read the status stored after the reset call.
            Assert.Equal((int)CallBackStatus.Completed, MoMoData.CallBack(callBack.IdGuid).CallBackStatus);
            Assert.Equal("256776000001", info.FamilyName);
        }

        [Fact]
        public void MoMoCallBackRunsTheNamedRequestAtOnce()
        {
            var data = new MoMoData("256776000002");
            // Keys are snapshotted so the request added by the R2P call can be isolated
            // afterwards.
            var before = MoMoPayCallBackManager.PendingRequests.Keys.ToList();
            new MomoPayR2PMerchantToOVA().R2PMerchantToOVA(data.Merchant.MerchantRefId, data.Terminal.NodeId, null, data.Transaction.ID, 0, 1000,
                MomoPayTransferAfterDeliveryStatusDbHelper.GetMerchantInitialNotSettleTransactions(data.Merchant.MerchantRefId));
            // Single throws if the call added no key or several.
            var id = MoMoPayCallBackManager.PendingRequests.Keys.Except(before).Single();
            MoMoPayCallBackManager.PendingRequests.TryRemove(id, out _);

            _service.MoMoPayCallBackURL(new MoMoPayCallBackReq { externalId = id.ToString(), status = "SUCCESSFUL" });

            Assert.Equal((int)CallBackStatus.Completed, MoMoData.CallBack(id).CallBackStatus);
        }

        [Fact]
        public void EveryOperationIsInTheContractAndOneWithoutLogicIsNotImplemented()
        {
            var contract = typeof(IPayLink).GetMethods().Where(m => m.GetCustomAttribute<OperationContractAttribute>() != null).Select(m => m.Name);
            var served = typeof(PayLinkService).GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).Select(m => m.Name);

            // Names are sorted before comparing, so only the sets of names and their counts must
            // match, not their declaration order.
            Assert.Equal(served.OrderBy(n => n), contract.OrderBy(n => n));
            Assert.Throws<NotImplementedException>(() => _service.Login(new Common.Message.LoginReq()));
            // Its fault tells the caller of no exception's details.
            Assert.False(typeof(PayLinkService).GetCustomAttribute<ServiceBehaviorAttribute>().IncludeExceptionDetailInFaults);
        }
    }
}
