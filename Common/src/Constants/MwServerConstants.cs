namespace Common.Constants
{
    public static class MwServerConstants
    {
        public const string ServerConnectionError = "Server Connection Error";
        public const string AcceptLanguageHeader = "Accept-Language";
    }
}
