/*
 * Request and response messages for merchant settlement, MoMo merchant information, password
 * reset, refund authorization, transfer status checks and callbacks, and MTN refund settlement.
 * They carry data only. Several responses report a SuccessEnum. CheckTransferLogisticStatus shows
 * three of its values in use: Success, Failed, and PartialSucceeded for a request left to run
 * again.
 */
using System;
using System.Collections.Generic;
using Common.Constants;
using Common.DbPropertyLayer;

namespace Common.Message.Framework.core
{
    public class AddAutoSettlementTransactionServiceReq
    {
        public long MerchantRefId { get; set; }
        public long TransactionId { get; set; }
        public long MomoPayCommissionAmount { get; set; }
    }

    /// <summary>
    /// Carries no data; only the type of the reply is returned.
    /// </summary>
    public class AddAutoSettlementTransactionServiceRes
    {
    }
}

namespace Common.Message.MoMoPayManagement
{
    public class GetMoMoPayMerchantInfoReq
    {
        public long MerchantRefId { get; set; }
    }

    public class GetMoMoPayMerchantInfoRes
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public string GivenName { get; set; }
        public string FamilyName { get; set; }
    }

    /// <summary>
    /// Identifies the user by mobile number and host. auth_req_id is the same name that
    /// MoMoPayCallBackReq uses for an authorization.
    /// </summary>
    public class GetMoMoPayResetPasswordReq
    {
        public Guid Id { get; set; }
        public int HostId { get; set; }
        public string MobileNumber { get; set; }
        public string auth_req_id { get; set; }
        public string CallBackURL { get; set; }
        public string FBToken { get; set; }
    }

    public class GetMoMoPayResetPasswordRes
    {
        public bool Success { get; set; }
    }

    /// <summary>
    /// Amounts are whole numbers of type long; MasterTransactionId and BankId may be absent.
    /// </summary>
    public class MoMoPayAuthorizeMerchantForRefundReq
    {
        public Merchant Merchant { get; set; }
        public Terminal Terminal { get; set; }
        public long? BankId { get; set; }
        public long TransactionId { get; set; }
        public long? MasterTransactionId { get; set; }
        public long TransactionAmount { get; set; }
        public long TransactionDeliveryAmount { get; set; }
        public long TransactionLogisticFees { get; set; }
        public string BaseURL { get; set; }
    }

    /// <summary>
    /// Sucess is the property's actual name, so any code that reads or writes this response must
    /// spell it that way.
    /// </summary>
    public class MoMoPayAuthorizeMerchantForRefundRes
    {
        public bool Sucess { get; set; }
        public string Message { get; set; }
        public string ReferenceId { get; set; }
    }

    public class ChkTransferFromOVAToMerchantReq
    {
        public Guid ReferenceId { get; set; }
        public long? MerchantRefId { get; set; }
        public int? TerminalNodeId { get; set; }
        public long TransactionId { get; set; }
    }

    public class ChkTransferFromOVAToMerchantRes
    {
        public SuccessEnum Success { get; set; }
    }

    /// <summary>
    /// ReferenceId is the key CheckTransferLogisticStatus uses to load the callback request and to
    /// remove it from the pending requests.
    /// </summary>
    public class CheckTransferLogisticReq
    {
        public Guid ReferenceId { get; set; }
    }

    /// <summary>
    /// Success stays at its default when the callback request is not a pending logistic-fees
    /// transfer with a known host.
    /// </summary>
    public class CheckTransferLogisticRes
    {
        public SuccessEnum Success { get; set; }
    }

    /// <summary>
    /// What the MoMo API posts back: the externalId of a request to pay or a transfer, or the
    /// auth_req_id of an authorization, and its status.
    /// </summary>
    public class MoMoPayCallBackReq
    {
        public string externalId { get; set; }
        public string auth_req_id { get; set; }
        public string status { get; set; }
    }
}

namespace Common.Message.MTNRefund
{
    /// <summary>
    /// Carries the MoMo API user and password along with the merchant, terminal and transaction
    /// ids.
    /// </summary>
    public class MTNR2PMerchantToOVAStatusReq
    {
        public Guid Id { get; set; }
        public long MerchantRefId { get; set; }
        public int TerminalNodeId { get; set; }
        public long TransactionId { get; set; }
        public int HostId { get; set; }
        public string MomoPayApiUser { get; set; }
        public string MomoPayApiPassword { get; set; }
        public long MerchantDebt { get; set; }
    }

    public class MTNR2PMerchantToOVAStatusRes
    {
        public SuccessEnum Success { get; set; }
    }

    /// <summary>
    /// MerchantTransferNonSettleRequests lists the transfer-after-delivery records to settle with
    /// this request.
    /// </summary>
    public class SettleMerchantWithOVAReq
    {
        public long MerchantRefId { get; set; }
        public int TerminalNodeId { get; set; }
        public long? MasterTransactionId { get; set; }
        public long TransactionId { get; set; }
        public long BankId { get; set; }
        public long MerchantBalance { get; set; }
        public long MerchantDebt { get; set; }
        public List<MomoPayTransferAfterDeliveryStatus> MerchantTransferNonSettleRequests { get; set; }
    }

    public class SettleMerchantWithOVARes
    {
        public SuccessEnum Success { get; set; }
    }
}
