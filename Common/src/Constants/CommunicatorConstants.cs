/*
 * Holds the setting names, header names and URL formats used to reach the PWMS and pay interface
 * services, plus one error key. ServiceURLFormat joins a base and a path with a slash, so
 * string.Format with base b and action GenerateQR gives b/GenerateQR.
 */
namespace Common.Constants
{
    public static class PWMSCommunicatorConstants
    {
        public const string PWMSServiceURL = "PWMSServiceURL";
        public const string ServiceURLFormat = "{0}/{1}";
        public const string ContentType = "Content-Type";
        public const string ApplicationJson = "application/json";
    }

    public static class PayInterfaceCommunicatorConstants
    {
        public const string PayInterfaceServiceURL = "PayInterfaceServiceURL";
        public const string PayInterfaceApiURL = "PayInterfaceApiURL";
        public const string MtnQrPayInterfaceServiceURL = "MtnQrPayInterfaceServiceURL";
        public const string PayInterfaceApiEnabled = "PayInterfaceApiEnabled";
        public const string ServiceURLFormat = "{0}/{1}";
        /// <summary>
        /// Takes the same two arguments as ServiceURLFormat but puts an api segment between them,
        /// so base b and service Inquiry give b/api/Inquiry.
        /// </summary>
        public const string NbgServiceURLFormat = "{0}/api/{1}";
        public const string AcceptLanguageHeader = "Accept-Language";
        public const string ContentType = "Content-Type";
        public const string ApplicationJson = "application/json";
        public const string TxnDateTime = "TxnDateTime";
        public const string ClientId = "ClientId";
        public const string CUBEPayInterfaceClientId = "CUBE";
        public const string PayInterfaceSecretKey = "CUBEPayInterfaceSecret";
    }

    public static class PayInterfaceCommunicatorErrorsConstants
    {
        public const string PayInterfaceServerError = "PayInterfaceServerError";
    }
}
