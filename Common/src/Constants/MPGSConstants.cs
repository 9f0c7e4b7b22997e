namespace Common.Constants
{
    public static class MPGSConstants
    {
        public enum TransactionType
        {
            PAY,
            AUTHORIZE,
            CAPTURE,
            REFUND,
            VOID
        }
    }
}
