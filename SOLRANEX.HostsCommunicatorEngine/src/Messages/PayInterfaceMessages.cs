/*
 * Declares the base that PayInterface requests derive from: client id, transaction time and hmac.
 */
namespace Common.Message.IntegrationMessages.PayInterface
{
    public abstract class PayInterfaceIntegrationRequestBase
    {
        public string ClientId { get; set; }
        public string TxnDateTime { get; set; }
        public string hmac { get; set; }
    }
}
