/*
 * Numeric codes for message formats, message types, field numbers, reason codes, result codes,
 * languages and service actions. Explicit values fix each member's number, and members given none
 * count from zero, so CUBELang.en is 0 and ar is 1, and GenerateQR and Inquiry are each 0.
 */
namespace Common.Constants
{
    public enum MessageFormat
    {
        ISO = 1,
        MWIso = 2,
        MPGS = 3,
        FDSoap = 4,
        MomoPayType = 5,
        ISO_TYPE_MoMoPay = 6,
        MOMOPayNotificationFormat = 7,
        SharedType = 8
    }

    public enum MessageType
    {
        ISO = 1,
        HTTP = 2
    }

    /// <summary>
    /// Each value is the number of the field its member names.
    /// </summary>
    public enum ISOFields
    {
        AccountNumber = 2,
        DataNationalUseISO = 47,
        DataPrivateUsageISO = 48,
        PinData = 52
    }

    public enum MsgReasonCode
    {
        UnattendedPINLessTerminal = 1,
        UnattendedPINTerminal = 2,
        ECommerce = 3,
        InFlightMobile = 4,
        LimitedAmountTerminal = 5,
        NetworkTransactionFundingCredit = 6,
        Vending = 7,
        ContactlessTransitAggregated = 8
    }

    public enum MWActionCode
    {
        Approved = 0,
        Failed = 1
    }

    public enum CUBELang
    {
        en,
        ar
    }

    public enum PWMSCommunicatorActions
    {
        GenerateQR
    }

    public enum PayInterfaceCommunicatorServices
    {
        Inquiry
    }

    public enum TransactionTypeEnum
    {
        Withdrawal = 999
    }
}
