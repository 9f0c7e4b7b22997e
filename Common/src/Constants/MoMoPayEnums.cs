/*
 * Explicitly numbered codes for MoMo callback types and states, refund statuses and stages, hold
 * reasons, outcomes and sources. The numbering has gaps, such as CallBackType going from 1 to 16,
 * and casting an unlisted stored number to one of these enums gives a value with no named member
 * rather than an error.
 */
namespace Common.Constants
{
    public enum CallBackType
    {
        GetRefundAccessToken = 1,
        InitiateTransferToMerchant = 16,
        MerchantToOVA = 17,
        TransferLogisticFees = 18
    }

    public enum CallBackStatus
    {
        Pending = 1,
        Completed = 2,
        Failed = 3,
        Exceptioned = 4
    }

    public enum RefundTransactionStatus
    {
        Successful = 1,
        Failed = 2,
        Processing = 3,
        SettledFromBalance = 4,
        PartiallySettled = 5
    }

    public enum RefundTransactionStage
    {
        StageOne = 1,
        OVAToMomopay = 8,
        CheckR2PFromMerchant2OVA = 9
    }

    public enum RefundRequestStatus
    {
        Pending = 1,
        Completed = 2
    }

    public enum MomoPayNonSettlementHoldReason
    {
        Other = 1,
        ConsecutiveSettlementFailed = 2
    }

    public enum SuccessEnum
    {
        Failed = 0,
        Success = 1,
        PartialSucceeded = 2
    }

    public enum Source
    {
        POA = 1,
        Momoqr = 2
    }
}
