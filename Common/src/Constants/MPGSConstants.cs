/*
 * Fixed strings and codes for card requests: MPGS operation names and field values, a MiGS default
 * card sequence number, a message type, processing codes and configuration parameter names.
 */
namespace Common.Constants
{
    public static class MPGSConstants
    {
        /// <summary>
        /// Members count from zero in order, PAY 0 to VOID 4, and each name spells the same text as
        /// one of the Operation strings below, so ToString on a member gives that string.
        /// </summary>
        public enum TransactionType
        {
            PAY,
            AUTHORIZE,
            CAPTURE,
            REFUND,
            VOID
        }

        public const string OperationPAY = "PAY";
        public const string OperationAUTHORIZE = "AUTHORIZE";
        public const string OperationCAPTURE = "CAPTURE";
        public const string OperationRefund = "REFUND";
        public const string OperationVoid = "VOID";
        public const string Currency = "USD";
        public const string PageGenerationMode = "CUSTOMIZED";
        public const string SourceOfFundType = "CARD";
        public const string TransactionSource = "CARD_PRESENT";
        public const string TransactionSourceInternet = "INTERNET";
        public const string TransactionSourceMoto = "MOTO";
        public const string PanEnteryKEYED = "KEYED";
        public const string PanEnterySWIPE = "SWIPE";
        public const string PanEnteryCHIP = "CHIP";
        public const string PanEnteryCHIPFALLBACK = "CHIP_FALLBACK";
        public const string PanEnteryRFIDCHIP = "RFID_CHIP";
        public const string posTerminalLocationON = "MERCHANT_TERMINAL_ON_PREMISES";
        public const string posTerminalLane = "1";
        public const string posTerminalAttened = "ATTENDED";
        public const string onlineReasonCode = "FORCED_BY_ICC";
        public const string cardPresenceCapability = "CARD_PRESENT";
        /// <summary>
        /// A two-character string, so an action code of 0 written as one character would not equal
        /// it.
        /// </summary>
        public const string SuccessActionCode = "00";
    }

    public static class MiGSConstants
    {
        /// <summary>
        /// Kept as text so its three leading zeros survive when written out; as a number it would
        /// be 0.
        /// </summary>
        public const string CardSeqNumDefault = "000";
    }

    public static class MessageTypeConstants
    {
        public const string MT0200 = "0200";
    }

    public static class ProcessingCodeConstants
    {
        /// <summary>
        /// Six-digit codes held as strings so their leading zeros are kept.
        /// </summary>
        public const string PC020000 = "020000";
        public const string PC200000 = "200000";
        public const string PC200200 = "200200";
        public const string PC200300 = "200300";
    }

    public static class ConfParameterConstants
    {
        /// <summary>
        /// If passed as the name to ConfParameterDBHelper.GetConfParameter with a bankId, a row for
        /// that bank is returned ahead of one whose BankId is null.
        /// </summary>
        public const string SendSMSWithTransactionSale = "SendSMSWithTransactionSale";
        public const string SendSMSWithTransactionVoid = "SendSMSWithTransactionVoid";
        public const string TransactionSMSTemplate = "TransactionSMSTemplate";
        public const string TransactionSMSTemplateVoid = "TransactionSMSTemplateVoid";
    }
}
