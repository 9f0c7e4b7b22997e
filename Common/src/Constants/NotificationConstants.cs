/*
 * Codes and strings for notifications: MoMo notification types, an SMS transaction type, push
 * notification setting names and header values, an SMS access key, SMS API types, a VAS action and
 * version numbers.
 */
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

    public static class PushNotificationConstants
    {
        public const string PushNotificationServiceURL = "PushNotificationServiceURL";
        public const string PushNotificationServerKey = "PushNotificationServerKey";
        public const string Authorization = "Authorization";
        /// <summary>
        /// string.Format fills the single slot, so a key abc gives key=abc.
        /// </summary>
        public const string ServerKeyFormat = "key={0}";
        public const string ApplicationJson = "application/json";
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
