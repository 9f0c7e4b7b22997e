namespace Common.Constants
{
    public enum MessageFormat
    {
        ISO = 1,
        MWIso = 2
    }

    public enum MessageType
    {
        ISO = 1,
        HTTP = 2
    }

    public enum ISOFields
    {
        AccountNumber = 2,
        DataNationalUseISO = 47,
        DataPrivateUsageISO = 48,
        PinData = 52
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
}
