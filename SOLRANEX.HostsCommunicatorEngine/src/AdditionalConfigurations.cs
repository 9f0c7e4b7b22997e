/*
 * Per-request settings that travel with a message to a host. The base class carries a web-request
 * flag, POSEntryMode and TranactionNo, which apply to every request. Two subclasses add the
 * endpoint URL, credentials and other values used only by MPGS or Benefit hosts.
 * HostsCommunicator.SendMessage takes the base type as its extra argument.
 */
using Common.Constants;
using static Common.Constants.MPGSConstants;

namespace SOLRANEX.HostsCommunicatorEngine
{
    public class AdditionalConfigurations
    {
        public bool IsWebRequest { get; set; }
        public string POSEntryMode { get; set; }
        public string TranactionNo { get; set; }
    }

    public class MPGSConfigurations : AdditionalConfigurations
    {
        public string URL { get; set; }
        public string MerchantName { get; set; }
        public string MPGSUser { get; set; }
        public string MPGSPass { get; set; }
        public string Session { get; set; }
        public string SessionVersion { get; set; }
        public string OrderId { get; set; }
        public string _3DSecureId { get; set; }
        public int MerchantRefId { get; set; }
        public bool MerchantIsAuthCapture { get; set; }
        public bool MerchantIsAuthCaptureOneShot { get; set; }
        public TransactionType TrxnType { get; set; }
        public string AuthCode { get; set; }
        public decimal TerminalId { get; set; }
        public decimal MerchantId { get; set; }
        /// <summary>
        /// Nullable, so unset (null) is kept apart from false.
        /// </summary>
        public bool? IsSubMerchant { get; set; }
        public bool Is3ds2 { get; set; }
    }
    public class BenefitConfigurations : AdditionalConfigurations
    {
        public string URL { get; set; }
        public string TranportalID { get; set; }
        public string TranportalPassword { get; set; }
        public string ResourceKey { get; set; }
        public string IV { get; set; }

    }
}
