namespace Common.Constants
{
    // Several enums name one value set: a callback type, a callback status or a refund status
    // that one file writes and another reads. Their values agree.

    public enum CallBackType
    {
        GetRefundAccessToken = 1,
        InitiateTransferToMerchant = 16,
        MerchantToOVA = 17,
        TransferLogisticFees = 18
    }

    public enum CallBackTypes
    {
        R2PMerchantToOVA = 17
    }

    public enum MomoPayCallBackTypes
    {
        R2PMerchantToOVA = 17
    }

    public enum MomoPayCallbackType
    {
        GetRefundAccessToken = 1
    }

    public enum CallBackStatus
    {
        Pending = 1,
        Completed = 2,
        Failed = 3,
        Exceptioned = 4
    }

    public enum MomoPayCallBackStatus
    {
        Pending = 1
    }

    public enum MomoPayCallbackStatus
    {
        Sent = 1,
        Completed = 2
    }

    public enum MomoPayRefundStatus
    {
        StageOne = 1,
        Failed = 2,
        Pending = 3
    }

    public enum RefundTransactionStatus
    {
        Successful = 1,
        Failed = 2,
        Processing = 3,
        SettledFromBalance = 4,
        PartiallySettled = 5
    }

    public enum MomoPayRefundStage
    {
        OVAToMomopay = 8
    }

    public enum RefundTransactionStage
    {
        CheckR2PFromMerchant2OVA = 9
    }

    public enum RefundRequestStatus
    {
        Pending = 1,
        Completed = 2
    }

    public enum MomoPayTransferAfterDeliveryStatusHoldingReason
    {
        Other = 1
    }

    public enum MomoPayNonSettlementHoldReason
    {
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
