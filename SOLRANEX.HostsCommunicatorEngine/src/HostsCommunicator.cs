/*
 * Abstract base for a link to an external host. It holds the connection settings (identifiers,
 * primary and secondary address and port, timeouts, SSL certificate, message format and type) and
 * credential values for several payment APIs. Subclasses supply Connect, Disconnect and the send
 * methods: one overload per request family, and one that also takes an AdditionalConfigurations
 * for per-request values. mVisaCommunicator.Configure copies the endpoint, timeout, SSL and format
 * settings from an instance of this type, so an instance can also serve only to carry settings.
 */
using System;

using Common.Constants;
using Common.Message.IntegrationMessages;

namespace SOLRANEX.HostsCommunicatorEngine
{
	public abstract class HostsCommunicator
	{
		public virtual int? CommuncationMessageTypeId { get; set; }
		public int HostID { get; set; }
		public int HostRefId { get; set; }
		public long? BankId { get; set; }
		public string HostName { get; set; }
		public string ServerIP { get; set; }
		public int ServerPort { get; set; }
		public bool IsSSLEnabled { get; set; }
		public bool IsMiGSEnabled { get; set; }
		public MessageFormat MessageFormat { get; set; }
		public MessageType MessageType { get; set; }
		/// <summary>
		/// mVisaCommunicator reads these three as milliseconds: ConnectionTimeout bounds the
		/// connect wait, and the other two are assigned to the NetworkStream timeouts.
		/// </summary>
		public int ConnectionTimeout { get; set; }
		public int ReadTimeout { get; set; }
		public int WriteTimeout { get; set; }
		public string SSLCertFile { get; set; }
		public string SSLCertPassword { get; set; }
		public bool Isconnected { get; set; }
		/// <summary>
		/// PFX bytes, opened with SSLCertPassword; mVisaCommunicator builds its client certificate
		/// from these, not from SSLCertFile.
		/// </summary>
		public byte[] SSLCertData { get; set; }
        /// <summary>
        /// Secondary endpoint. mVisaCommunicator tries it only after the primary fails, and only
        /// when ServerIP2 is set and ServerPort2 is above zero.
        /// </summary>
        public int? ServerPort2 { get; set; }
        public String ServerIP2 { get; set; }
        public string APIUserId { get; set; }
        public string APIUserPassword { get; set; }
        public string StoreId { get; set; }
        public string SamsungPayAPI { get; set; }
        public string SamsungPaySDKJS { get; set; }
        public string TPClientId { get; set; }
        public string TPClientSecret { get; set; }
        public string TPMerchantId { get; set; }
        public string TPMerchantName { get; set; }
        public string TPEncryptionKey { get; set; }
        public string MomoPayCollectionPrimaryKey { get; set; }
        public string MomoPayCollectionSecondryKey { get; set; }
        public string MomoPayCollectionWidgetPrimaryKey { get; set; }
        public string MomoPayCollectionWidgetSecondryKey { get; set; }
        public string MomoPayDisbursmentPrimaryKey { get; set; }
        public string MomoPayDisbursmentSecondryKey { get; set; }
        public string MomoPayRemittancesPrimaryKey { get; set; }
        public string MomoPayRemittancesSecondryKey { get; set; }
        public string MoMoPayTargetEnvironment { get; set; }

        //New Capabilities Momo Configurations
        public string CollectionWithNewCapabilitiesPrimaryKey { get; set; }
        public string CollectionWithNewCapabilitiesSecondryKey { get; set; }
        public string MomoPayDisbursementWithNewCapabilitiesPrimaryKey { get; set; }
        public string MomoPayDisbursementWithNewCapabilitiesSecondryKey { get; set; }
        public string MomoPayCollectionDraftCapabilitiesPrimaryKey { get; set; }
        public string MomoPayCollectionDraftCapabilitiesSecondryKey { get; set; }
        public string MomoPayRemittanceWithNewCapabilitiesPrimaryKey { get; set; }
        public string MomoPayRemittanceWithNewCapabilitiesSecondryKey { get; set; }

        public int? MomoPaySMSVersion { get; set; }

        //Momo Common Fileds
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public string CorrelationId { get; set; }
        public string CountryCode { get; set; }

        public bool ManualCheckStatus { get; set; }
        public abstract ExternalResponseBase SendMessage(ExternalRequestBase Message);
		public abstract ExternalUPGResponseBase SendMessage(ExternalUPGRequestBase Message);

        /// <summary>
        /// Same as the first overload plus an AdditionalConfigurations, whose subclass carries the
        /// host-specific per-request values.
        /// </summary>
        public abstract ExternalResponseBase SendMessage(ExternalRequestBase Message, AdditionalConfigurations additionalConfigurations);

        public abstract ExternalResponseBase SendMessageOnConnected(ExternalRequestBase Message);

        public abstract bool Connect();
        public abstract bool Disconnect();
    }
}
