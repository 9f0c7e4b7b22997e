/*
 * Defines the request and reply bodies sent to and from the card gateway for 3-D Secure checks,
 * pay, authorize (EMV, magnetic stripe and manual entry), capture, refund and void. Operation
 * requests derive from MPGSOperationReq, whose apiOperation is written before every other field.
 * The two 3-D Secure requests derive from ExternalRequestBase directly and name no operation.
 * Several classes repeat one JSON shape under different C# names, such as the four expiry classes
 * and the order classes with amount and currency, so a field added to one is not added to the
 * others. A single reply type, MPGSRes, serves every operation.
 */
using Newtonsoft.Json;

// The card gateway's JSON messages, serialized under the gateway's names; properties whose
// gateway name begins with a digit carry it in JsonProperty.
namespace Common.Message.IntegrationMessages.MPGS
{
    /// <summary>
    /// A gateway request that names its operation (PAY, AUTHORIZE, CAPTURE, REFUND, VOID), first
    /// in its JSON.
    /// </summary>
    public abstract class MPGSOperationReq : ExternalRequestBase
    {
        /// <summary>
        /// Json.NET gives properties without an explicit Order the value -1. Using -2 therefore
        /// sorts apiOperation ahead of all of them, including the fields of the derived request.
        /// </summary>
        [JsonProperty(Order = -2)]
        public string apiOperation { get; set; }
    }

    public class MPGSRefundReq : MPGSOperationReq
    {
        /// <summary>
        /// Here the amount is a decimal, so Json.NET writes it as a JSON number such as 12.5. The
        /// capture and order amounts are strings and are written quoted.
        /// </summary>
        public RefundTransaction transaction { get; set; }
    }
    public class RefundTransaction { public decimal amount { get; set; } public string currency { get; set; } }

    public class MPGSVoidReq : MPGSOperationReq
    {
        public TransactionVoidReq transaction { get; set; }
    }
    /// <summary>
    /// Names the earlier gateway transaction that the void cancels.
    /// </summary>
    public class TransactionVoidReq { public string targetTransactionId { get; set; } }

    /// <summary>
    /// Carries no apiOperation. It holds the browser and device data, the redirect settings, the
    /// order amount and currency, the card number and expiry, and the gateway session id.
    /// </summary>
    public class MPGS3DSCheckSReq : ExternalRequestBase
    {
        public Device device { get; set; }
        [JsonProperty("3DSecure")]
        public ThreeDSecure ThreeDSecure { get; set; }
        public DSorder order { get; set; }
        public sourceOfFunds sourceOfFunds { get; set; }
        public DSSession session { get; set; }
    }
    /// <summary>
    /// The browser details are all strings except javaEnabled, which is written as a JSON boolean.
    /// </summary>
    public class Device { public string ipAddress { get; set; } public string browser { get; set; } public BrowserDetails browserDetails { get; set; } }
    public class BrowserDetails
    {
        public string colorDepth { get; set; }
        public bool javaEnabled { get; set; }
        public string language { get; set; }
        public string screenHeight { get; set; }
        public string screenWidth { get; set; }
        public string timeZone { get; set; }
        public string acceptHeaders { get; set; }
    }
    public class ThreeDSecure { public AuthenticationRedirect authenticationRedirect { get; set; } }
    /// <summary>
    /// responseUrl is where the gateway sends the cardholder back after authentication.
    /// </summary>
    public class AuthenticationRedirect { public string pageGenerationMode { get; set; } public string responseUrl { get; set; } }
    public class DSorder { public string amount { get; set; } public string currency { get; set; } }
    public class sourceOfFunds { public provided provided { get; set; } }
    public class provided { public card card { get; set; } }
    /// <summary>
    /// card (lowercase) and Card below are different classes, since C# names are case-sensitive.
    /// This one holds only the number and expiry.
    /// </summary>
    public class card { public string number { get; set; } public expiry expiry { get; set; } }
    public class expiry { public string month { get; set; } public string year { get; set; } }
    public class DSSession { public string id { get; set; } }

    public class MPGS3DSProcessACSReq : ExternalRequestBase
    {
        [JsonProperty("3DSecure")]
        public _3DSecureACS _3DSecure { get; set; }
    }
    public class _3DSecureACS { public string paRes { get; set; } }

    public class MPGSManualPayReq : MPGSOperationReq
    {
        /// <summary>
        /// Unlike mAuthCard, the Card of a manual pay has a track2 field and no PIN object.
        /// </summary>
        public MPGSPayOrder order { get; set; }
        public MPGSManualPaySourceOfFunds sourceOfFunds { get; set; }
        public MPGSPayTransaction transaction { get; set; }
        public MPGSAuthentication authentication { get; set; }
    }
    /// <summary>
    /// The order carries the sub-merchant block, so the payment is reported under the merchant
    /// behind the channel.
    /// </summary>
    public class MPGSPayOrder { public string amount { get; set; } public string currency { get; set; } public MPGSOrderSubMerchant subMerchant { get; set; } }
    public class MPGSManualPaySourceOfFunds { public string type { get; set; } public MPGSManualPayProvided provided { get; set; } }
    public class MPGSManualPayProvided { public Card card { get; set; } }
    public class Card
    {
        public string number { get; set; }
        public string securityCode { get; set; }
        public MPGReqExpiry expiry { get; set; }
        public string sequenceNumber { get; set; }
        public string track2 { get; set; }
    }
    public class MPGReqExpiry { public string month { get; set; } public string year { get; set; } }
    public class MPGSPayTransaction { public string source { get; set; } }

    public class MPGSOrderSubMerchant
    {
        public string bankIndustryCode { get; set; }
        public string identifier { get; set; }
        public string phone { get; set; }
        public string registeredName { get; set; }
        public string tradingName { get; set; }
        public MPGSOrderSubMerchantAddress address { get; set; }
    }
    public class MPGSOrderSubMerchantAddress { public string city { get; set; } public string company { get; set; } public string country { get; set; } public string street { get; set; } }

    /// <summary>
    /// Used in requests and also in MPGSRes. Each 3-D Secure version gets its own JSON object,
    /// named 3ds, 3ds1 and 3ds2.
    /// </summary>
    public class MPGSAuthentication
    {
        [JsonProperty("3ds")]
        public MPGS3DSecure _3ds { get; set; }
        [JsonProperty("3ds1")]
        public MPGS3DSecure1 _3ds1 { get; set; }
        [JsonProperty("3ds2")]
        public MPGS3DSecure2 _3ds2 { get; set; }
        public string redirectHtml { get; set; }
    }
    public class MPGS3DSecure { public string transactionId { get; set; } public string acsEci { get; set; } public string authenticationToken { get; set; } }
    public class MPGS3DSecure1 { public string veResEnrolled { get; set; } public string paResStatus { get; set; } }
    public class MPGS3DSecure2 { public string protocolVersion { get; set; } public string transactionStatus { get; set; } }

    public class MPGSManualAuthReq : MPGSOperationReq
    {
        public mAuthOrder order { get; set; }
        public mAuthSourceOfFunds sourceOfFunds { get; set; }
        public mAuthTransaction transaction { get; set; }
        public MPGSAuthentication authentication { get; set; }
    }
    public class mAuthOrder { public string amount { get; set; } public string currency { get; set; } public MPGSOrderSubMerchant subMerchant { get; set; } }
    public class mAuthSourceOfFunds { public mAuthProvided provided { get; set; } public string type { get; set; } }
    public class mAuthProvided { public mAuthCard card { get; set; } }
    public class mAuthCard
    {
        public mAuthExpiry expiry { get; set; }
        public string number { get; set; }
        public string securityCode { get; set; }
        public string sequenceNumber { get; set; }
        /// <summary>
        /// A PIN is sent as its encrypted payload, its encryption state and the key serial number.
        /// </summary>
        public SourceOfFundsProvidedCardPin pin { get; set; }
    }
    public class mAuthExpiry { public string month { get; set; } public string year { get; set; } }
    public class mAuthTransaction { public string source { get; set; } }
    public class SourceOfFundsProvidedCardPin { public string encryptionState { get; set; } public string keySerialNumber { get; set; } public string payload { get; set; } }

    public class MPGSCaptureReq : MPGSOperationReq
    {
        /// <summary>
        /// The lowercase transaction class holds a string amount and a currency. It is not the
        /// Transaction class below, which holds only source.
        /// </summary>
        public transaction transaction { get; set; }
    }
    public class transaction { public string amount { get; set; } public string currency { get; set; } }

    public class MPGSEmvAuthReq : MPGSOperationReq
    {
        /// <summary>
        /// Transaction and Order are shared with the magnetic-stripe authorize.
        /// </summary>
        public Transaction transaction { get; set; }
        public Order order { get; set; }
        public PosTerminal posTerminal { get; set; }
        public SourceOfFunds sourceOfFunds { get; set; }
    }
    public class Transaction { public string source { get; set; } }
    public class Order { public string currency { get; set; } public string amount { get; set; } public MPGSOrderSubMerchant subMerchant { get; set; } }
    /// <summary>
    /// Every terminal attribute is sent as a string, including yes or no style values such as
    /// attended.
    /// </summary>
    public class PosTerminal
    {
        public string inputCapability { get; set; }
        public string panEntryMode { get; set; }
        public string location { get; set; }
        public string lane { get; set; }
        public string attended { get; set; }
        public string serialNumber { get; set; }
        public string onlineReasonCode { get; set; }
        public string cardPresenceCapability { get; set; }
        public string cardholderActivated { get; set; }
    }
    public class SourceOfFunds { public string type { get; set; } public Provided provided { get; set; } }
    public class Provided { public CardEmv card { get; set; } }
    public class CardEmv
    {
        public string number { get; set; }
        public Expiry expiry { get; set; }
        public string sequenceNumber { get; set; }
        public string track2 { get; set; }
        /// <summary>
        /// The chip data goes out as separate tag fields rather than one TLV string.
        /// </summary>
        public EmvRequest emvRequest { get; set; }
        public SourceOfFundsProvidedCardPin pin { get; set; }
    }
    public class Expiry { public string month { get; set; } public string year { get; set; } }

    /// <summary>
    /// EMV data objects by tag (the name after "Emv"), each value in hex.
    /// </summary>
    public class EmvRequest
    {
        public string Emv9F26 { get; set; }
        public string Emv82 { get; set; }
        public string Emv9F37 { get; set; }
        public string Emv95 { get; set; }
        public string Emv9F36 { get; set; }
        public string Emv9A { get; set; }
        public string Emv5F2A { get; set; }
        public string Emv9F1A { get; set; }
        public string Emv9C { get; set; }
        public string Emv9F33 { get; set; }
        public string Emv9F10 { get; set; }
        /// <summary>
        /// Spelled EMV84 rather than Emv84. GetEMVFromEMVRequest cuts the first three characters of
        /// every name, so it still yields the tag 84.
        /// </summary>
        public string EMV84 { get; set; }
        public string Emv9F27 { get; set; }
        public string Emv9F02 { get; set; }
        public string Emv9F34 { get; set; }
        public string Emv5F34 { get; set; }
    }

    /// <summary>
    /// Differs from the EMV authorize by sending the card without chip data or a sequence number,
    /// and with a smaller terminal block.
    /// </summary>
    public class MPGSMagneticAuthReq : MPGSOperationReq
    {
        public Transaction transaction { get; set; }
        public Order order { get; set; }
        public SourceOfFundsMagneticReq sourceOfFunds { get; set; }
        public PosTerminalMagneticReq posTerminal { get; set; }
    }
    public class SourceOfFundsMagneticReq { public ProvidedMagneticReq provided { get; set; } public string type { get; set; } }
    public class ProvidedMagneticReq { public CardMagneticAuthReq card { get; set; } }
    public class CardMagneticAuthReq
    {
        public MPGReqExpiry expiry { get; set; }
        public string number { get; set; }
        public string track2 { get; set; }
        public SourceOfFundsProvidedCardPin pin { get; set; }
    }
    public class PosTerminalMagneticReq
    {
        public string lane { get; set; }
        public string panEntryMode { get; set; }
        public string attended { get; set; }
        public string cardholderActivated { get; set; }
        public string inputCapability { get; set; }
        public string location { get; set; }
        public string onlineReasonCode { get; set; }
    }

    /// <summary>
    /// The gateway's reply to any operation; OrderId and TransactionId are the order and
    /// transaction the request was sent for.
    /// </summary>
    public class MPGSRes : ExternalResponseBase
    {
        /// <summary>
        /// result and error describe the outcome, while response holds the acquirer's and the
        /// gateway's codes.
        /// </summary>
        public string result { get; set; }
        public MPGSResponse response { get; set; }
        public MPGSAuthorizationResponse authorizationResponse { get; set; }
        public MPGSResTransaction transaction { get; set; }
        [JsonProperty("3DSecure")]
        public MPGSRes3DSecure _3DSecure { get; set; }
        [JsonProperty("3DSecureId")]
        public string _3DSecureId { get; set; }
        public MPGSAuthentication authentication { get; set; }
        public MPGSResOrder order { get; set; }
        public MPGSResSourceOfFunds sourceOfFunds { get; set; }
        public MPGSError error { get; set; }
        public string OrderId { get; set; }
        public string TransactionId { get; set; }
    }
    public class MPGSResponse { public string acquirerCode { get; set; } public string acquirerMessage { get; set; } public string gatewayCode { get; set; } public string gatewayRecommendation { get; set; } }
    public class MPGSAuthorizationResponse { public string responseCode { get; set; } public string stan { get; set; } public string transactionIdentifier { get; set; } }
    public class MPGSResTransaction { public string id { get; set; } public string authorizationCode { get; set; } public string receipt { get; set; } }
    public class MPGSRes3DSecure
    {
        public MPGSResAuthenticationRedirect authenticationRedirect { get; set; }
        public string acsEci { get; set; }
        public string authenticationToken { get; set; }
        public string paResStatus { get; set; }
        public string veResEnrolled { get; set; }
        public string xid { get; set; }
    }
    public class MPGSResAuthenticationRedirect { public MPGSResCustomized customized { get; set; } }
    public class MPGSResCustomized { public string acsUrl { get; set; } public string paReq { get; set; } }
    public class MPGSResOrder { public string status { get; set; } }
    public class MPGSResSourceOfFunds { public MPGSResProvided provided { get; set; } }
    public class MPGSResProvided { public MPGSResCard card { get; set; } }
    /// <summary>
    /// The chip reply reuses EmvRequest, so its tags are read from the same fields as the
    /// request's.
    /// </summary>
    public class MPGSResCard { public EmvRequest emvResponse { get; set; } }
    public class MPGSError { public string cause { get; set; } public string explanation { get; set; } }
}
