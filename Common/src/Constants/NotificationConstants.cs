namespace Common.Constants
{
    public static class MOMOPayNotificationConstants
    {
        public static class MOMOPayNotificationType
        {
            public const int OperationalNotification = 1;
            public const int TransactionNotification = 2;
        }
    }

    public enum SharedManagementTransactionTypes
    {
        Sms = 1
    }

    public static class AccessKey
    {
        public const string SMS = "SMS";
    }

    public enum SMSAPIType
    {
        Shared = 1,
        MOMOPay = 2
    }

    public enum VASActionTypes
    {
        MMPSMS = 1
    }

    public enum Version
    {
        V1 = 1,
        V2 = 2
    }
}
