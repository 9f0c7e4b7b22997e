/*
 * Carries one card transaction in both directions: the internal request a MessagesAdapter turns
 * into a host message, and the internal response its ConvertFromExternalResponse fills. Every
 * field is a string apart from SignatureRequired, so amounts, codes and dates travel as text. Many
 * names have counterparts in the card gateway's messages, such as PaRes for the ACS request's
 * paRes, TargetTransactionId for a void's targetTransactionId, and AcsUrl, PaReq and RedirectHtml
 * in the gateway reply. The MoMo adapter fills only ActionCode and Message.
 */
namespace Common.Message.CubeMessages
{
    /// <summary>
    /// A card transaction as the middleware takes it in.
    /// </summary>
    public class ExecuteTransactionReq
    {
        public string MessageTypeID { get; set; }
        public string ProcessingCode { get; set; }
        public string POSEntryMode { get; set; }
        public string MsgReasonCode { get; set; }
        public string TermCapa { get; set; }
        public string TerminalInputCapability { get; set; }
        /// <summary>
        /// The amount is a string and its format is not fixed here. Callers must agree on minor or
        /// major units themselves.
        /// </summary>
        public string AmountTrxn { get; set; }
        public string FeeAmount { get; set; }
        public string TipAmount { get; set; }
        public string CurrencyCodeTrxn { get; set; }
        public string PAN { get; set; }
        public string DateExpiration { get; set; }
        public string cvv2 { get; set; }
        public string Track2Data { get; set; }
        public string CardSequenceNr { get; set; }
        /// <summary>
        /// Chip data. The same field is also on the response, so it can carry data back from the
        /// host.
        /// </summary>
        public string ICCardSystemRelatedData { get; set; }
        public string CardHolderName { get; set; }
        public string ApplicationID { get; set; }
        public string ApplicationName { get; set; }
        public string ApplicationLabel { get; set; }
        public bool SignatureRequired { get; set; }
        /// <summary>
        /// PinBlock and KeySerialNumber have the names of the payload and keySerialNumber fields of
        /// the gateway's card PIN object.
        /// </summary>
        public string PinBlock { get; set; }
        public string KeySerialNumber { get; set; }
        public string MotoFlag { get; set; }
        public string TargetTransactionId { get; set; }
        public string MobileNo { get; set; }
        public string EComIp { get; set; }
        public string DeviceFingerPrint { get; set; }
        public string ResponseUrl { get; set; }
        /// <summary>
        /// SessionId and ResponseUrl have the names of the session id and the 3-D Secure redirect
        /// responseUrl in the gateway's check request.
        /// </summary>
        public string SessionId { get; set; }
        public string PaRes { get; set; }
        /// <summary>
        /// The vpc_ fields keep their external names as they stand and carry 3-D Secure results
        /// into the request.
        /// </summary>
        public string vpc_VerToken { get; set; }
        public string vpc_3DSXID { get; set; }
        public string vpc_3DSECI { get; set; }
        public string vpc_3DSenrolled { get; set; }
        public string vpc_3DSstatus { get; set; }
        public string vpc_specificationVersion { get; set; }
    }

    public class ExecuteTransactionRes
    {
        public string Message { get; set; }
        /// <summary>
        /// The MoMo adapter writes the HTTP status code here as a decimal string, for example
        /// "202". It leaves the field null when there is no status.
        /// </summary>
        public string ActionCode { get; set; }
        public string ApprovalCode { get; set; }
        public string TxnResponseCode { get; set; }
        public string SystemTraceNr { get; set; }
        public string RetrievalRefNr { get; set; }
        public string TransactionNo { get; set; }
        public string TransactionId { get; set; }
        public string MWActionCode { get; set; }
        public string MWMessage { get; set; }
        public string ICCardSystemRelatedData { get; set; }
        public string AcsUrl { get; set; }
        public string RedirectHtml { get; set; }
        public string PaReq { get; set; }
        public string MD { get; set; }
        public string ResponseProceed { get; set; }
        public string ThreeDSecureId { get; set; }
        public string AcsEci { get; set; }
        public string AuthenticationToken { get; set; }
        public string ProtocolVersion { get; set; }
        public string TransactionStatus { get; set; }
        public string PaResStatus { get; set; }
        public string VeResEnrolled { get; set; }
        public string Xid { get; set; }
        public string orderResult { get; set; }
        public string orderStatus { get; set; }
        /// <summary>
        /// These hold the gateway's order and transaction ids for this transaction. TransactionId
        /// and TransactionNo above are separate fields.
        /// </summary>
        public string MPGSOrderId { get; set; }
        public string MPGSTransactionId { get; set; }
    }
}
