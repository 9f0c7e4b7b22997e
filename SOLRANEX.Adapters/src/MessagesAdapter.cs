/*
 * Converts internal transactions to the messages of one host and back. CreateAdapter maps a
 * message format to its adapter class, and each adapter implements the request and response
 * conversions. The base class also builds an EMV TLV string from EmvRequest and logs exceptions
 * under CommunicationLogId, which callers set on the adapter. HTTPMessagesAdapter adds the
 * channel, merchant, terminal and request flags that HTTP hosts need.
 */
using System;
using System.Linq;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message.CubeMessages;
using Common.Message.IntegrationMessages;
using Common.Message.IntegrationMessages.MPGS;
using Framework.Manager;

namespace SOLRANEX.Adapters
{
    /// <summary>
    /// Converts internal transactions to the messages of one host format and back.
    /// </summary>
    public abstract class MessagesAdapter
    {
        public object AdditionalData { get; set; }
        public int TransactionTypeId { get; set; }
        public long CommunicationLogId { get; set; }

        /// <summary>
        /// messageType is not used in the choice. Three MoMo formats share one adapter, and any
        /// format not listed throws NotSupportedException.
        /// </summary>
        public static MessagesAdapter CreateAdapter(MessageType messageType, MessageFormat messageFormat)
        {
            switch (messageFormat)
            {
                case MessageFormat.MPGS:
                    return new MPGSMessagesAdapter();
                case MessageFormat.MomoPayType:
                case MessageFormat.ISO_TYPE_MoMoPay:
                case MessageFormat.MOMOPayNotificationFormat:
                    return new MoMoPayMessagesAdapter();
                case MessageFormat.SharedType:
                    return new SharedMessagesAdapter();
                default:
                    throw new NotSupportedException("No messages adapter for the format " + messageFormat);
            }
        }

        public abstract ExternalRequestBase ConvertToExternalRequest(ExecuteTransactionReq internalRequest, MessageFormat format);

        public abstract void ConvertFromExternalResponse(ExternalResponseBase externalResponse, ExecuteTransactionRes internalResponse);

        /// <summary>
        /// The base implementation throws. Only adapters that override it can be asked to check a
        /// terminal.
        /// </summary>
        public virtual bool CheckTerminalWithMerchant(ExecuteTransactionReq transaction)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The base implementation throws, so only adapters that override it can build an SMS.
        /// </summary>
        public virtual SMSModel GenerateSMSTemplate(ExecuteTransactionReq inRequest, ExecuteTransactionRes inResponse, ExternalRequestBase exRequest, ExternalResponseBase exResponse, long? bankId)
        {
            throw new NotImplementedException();
        }

        public void LogException(Exception ex)
        {
            // The exception is logged under CommunicationLogId. Set that before logging, or the
            // exception is filed under 0.
            LogManager.LogException(ex, CommunicationLogId);
        }

        /// <summary>
        /// The EMV data objects that are set, as BER-TLV hex: each property's name after its
        /// "Emv" prefix is the tag, its value the hex data.
        /// </summary>
        public string GetEMVFromEMVRequest(EmvRequest emv)
        {
            // Properties with a null or empty value are skipped. For example, Emv9F26 = "0102"
            // yields "9F26" + "02" + "0102", the length being half the hex characters written as
            // two hex digits. The result is the pieces joined in reflection order.
            return string.Concat(typeof(EmvRequest).GetProperties()
                .Select(p => new { Tag = p.Name.Substring(3), Value = (string)p.GetValue(emv) })
                .Where(t => !string.IsNullOrEmpty(t.Value))
                .Select(t => t.Tag + (t.Value.Length / 2).ToString("X2") + t.Value));
        }
    }

    /// <summary>
    /// An adapter for a host reached over HTTP, with the channel, merchant and terminal of the
    /// transaction and how the transaction came in.
    /// </summary>
    public abstract class HTTPMessagesAdapter : MessagesAdapter
    {
        public bool IsWebRequest { get; set; }
        /// <summary>
        /// IsCheck3DS and IsProcess3DS mark which 3-D Secure step the request belongs to.
        /// </summary>
        public bool IsCheck3DS { get; set; }
        public bool IsProcess3DS { get; set; }
        public Merchant MerchantChannel { get; set; }
        /// <summary>
        /// MerchantChannel is the merchant the request came through. TransactionMerchant and
        /// TransactionTerminal are those of the transaction itself.
        /// </summary>
        public Merchant TransactionMerchant { get; set; }
        public Terminal TransactionTerminal { get; set; }
    }

    public class SMSModel
    {
        public bool IsSendSMS { get; set; }
        public string TransactionSMSTemplate { get; set; }
        public string toMobileNumber { get; set; }
        public string PAN { get; set; }
        public string Amount { get; set; }
        public string MerchantName { get; set; }
        public string MerchantID { get; set; }
        public string ReferenceNumber { get; set; }
        public long CommunicationLogId { get; set; }
    }
}
