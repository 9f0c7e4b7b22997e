/*
 * Places an order with the IPG API SOAP service and wraps its answer in an OrderRequestRes.
 * SendMessage sets up the generated web-service proxy with the URL, timeout, credentials and an
 * optional client certificate, then calls IPGApiOrder. A SOAP fault that carries detail XML is
 * parsed by FillIPGApiOrderResponseFromSoapException into a response object, and the raw detail is
 * returned beside it as ResponseXML. Any other failure reaches the caller as
 * SOLRANEXBusinessException.
 */
using Common.Constants;
using Common.Exceptions;
using Common.Message.IntegrationMessages;
using Common.Message.IntegrationMessages.FDSoap;
using Framework.Manager;
using SOLRANEX.HostsCommunicatorEngine.IPGAPIWebReference;
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Web.Services.Protocols;
using System.Xml;

namespace SOLRANEX.HostsCommunicatorEngine
{
	public class FDSoapCommuincator : HostsCommunicatorWithVariables
	{

		public override ExternalResponseBase SendMessage(ExternalRequestBase Message)
		{
			// A Message of another type throws InvalidCastException here. A null Message leaves
			// iPGApiOrderRequest null, and the null request is still sent.
			OrderRequestReq orderRequestReq = (OrderRequestReq)Message;
			IPGApiOrderRequest iPGApiOrderRequest = null;
			if (orderRequestReq != null && orderRequestReq.Request != null)
			{
				iPGApiOrderRequest = orderRequestReq.Request;
			}
			// These ServicePointManager settings are process-wide, so they also apply to every
			// later HTTP call made in the process.
			ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
			ServicePointManager.Expect100Continue = false;
			IPGApiOrderService iPGApiOrderService = new IPGApiOrderService();
			IPGApiOrderResponse iPGApiOrderResponse = null;
			// The client certificate is attached only when both the PFX bytes and a non-blank
			// password are set; it is disposed, with its key, when the call is over.
			X509Certificate2 x509Certificate = null;
			if (SSLCertData != null && !string.IsNullOrWhiteSpace(SSLCertPassword))
			{
				x509Certificate = new X509Certificate2(SSLCertData, SSLCertPassword, X509KeyStorageFlags.MachineKeySet);
				if (x509Certificate != null)
				{
					iPGApiOrderService.ClientCertificates.Add(x509Certificate);
				}
			}
			// ServerIP holds the whole service URL for this host, and ConnectionTimeout, in
			// milliseconds, limits the call.
			iPGApiOrderService.Url = ServerIP;
			iPGApiOrderService.Timeout = ConnectionTimeout;
			NetworkCredential credentials = new NetworkCredential(APIUserId, APIUserPassword);
			iPGApiOrderService.Credentials = credentials;
			string responseXml = null;
			try
			{
				iPGApiOrderResponse = iPGApiOrderService.IPGApiOrder(iPGApiOrderRequest);
			}
			catch (SoapException soapException)
			{
				// A fault with detail XML is answered from that XML. If the XML parses, the method
				// returns normally with the fault's fields; otherwise the detail text becomes the
				// exception message. Exceptions thrown inside this catch skip the catch below and
				// reach the caller as they are.
				if (soapException.Detail != null && !string.IsNullOrWhiteSpace(soapException.Detail.InnerXml))
				{
					responseXml = soapException.Detail.InnerXml;
					iPGApiOrderResponse = FillIPGApiOrderResponseFromSoapException(soapException);
					LogException(soapException);
					if (iPGApiOrderResponse == null)
					{
						if (!string.IsNullOrWhiteSpace(responseXml))
						{
							throw new SOLRANEXBusinessException(responseXml, soapException);
						}
						throw new SOLRANEXBusinessException("Invalid Response", soapException);
					}
				}
				else
				{
					LogException(soapException);
					throw new SOLRANEXBusinessException("Invalid Response", soapException);
				}
			}
			catch (Exception exc)
			{
				// Every other failure, such as a timeout or a TLS error, is logged and wrapped
				// with the generic message.
				LogException(exc);
				throw new SOLRANEXBusinessException("Invalid Response", exc);
			}
			finally
			{
				x509Certificate?.Dispose();
			}
			OrderRequestRes orderRequestRes = new OrderRequestRes();
			orderRequestRes.Response = iPGApiOrderResponse;
			orderRequestRes.ResponseXML = responseXml;
			return orderRequestRes;
		}

		public override ExternalResponseBase SendMessage(ExternalRequestBase Message, AdditionalConfigurations additionalConfigurations)
		{
			throw new NotImplementedException();
		}

		public override ExternalResponseBase SendMessageOnConnected(ExternalRequestBase Message)
		{
			throw new NotImplementedException();
		}

		public override bool Connect()
		{
			throw new NotImplementedException();
		}

		public override bool Disconnect()
		{
			throw new NotImplementedException();
		}
		/// <summary>
		/// Builds a response from a fault's detail XML, or returns null when there is no detail or
		/// reading fails. The outermost element is skipped, and for each deeper element the name
		/// after the prefix is kept. The next non-blank text is stored in the matching property, so
		/// &lt;ipgapi:OrderId&gt;abc&lt;/ipgapi:OrderId&gt; sets OrderId to "abc". Unknown names
		/// are ignored.
		/// </summary>
		public IPGApiOrderResponse FillIPGApiOrderResponseFromSoapException(SoapException se)
		{
			IPGApiOrderResponse iPGApiOrderResponse = null;
			if (se.Detail != null && !string.IsNullOrWhiteSpace(se.Detail.InnerXml))
			{
				iPGApiOrderResponse = new IPGApiOrderResponse();
				using (XmlReader xmlReader = XmlReader.Create(new StringReader(se.Detail.InnerXml)))
				{
					try
					{
						string elementName = null;
						while (xmlReader.Read())
						{
							switch (xmlReader.NodeType)
							{
							case XmlNodeType.Element:
							{
								string[] nameParts = xmlReader.Name.Split(':');
								if (xmlReader.Depth == 0)
								{
									break;
								}
								// An element name without a prefix has no nameParts[1]. The
								// resulting IndexOutOfRangeException makes the whole response
								// null.
								elementName = nameParts[1];
								break;
							}
							case XmlNodeType.Text:
							{
								string value = xmlReader.Value;
								if (!string.IsNullOrWhiteSpace(value) && !string.IsNullOrWhiteSpace(elementName))
								{
									if (elementName == "ApprovalCode")
									{
										iPGApiOrderResponse.ApprovalCode = value;
									}
									else if (elementName == "ErrorMessage")
									{
										iPGApiOrderResponse.ErrorMessage = value;
									}
									else if (elementName == "IpgTransactionId")
									{
										// A non-numeric IpgTransactionId makes long.Parse throw,
										// and the catch discards everything parsed so far.
										iPGApiOrderResponse.IpgTransactionId = long.Parse(value);
									}
									else if (elementName == "OrderId")
									{
										iPGApiOrderResponse.OrderId = value;
									}
									else if (elementName == "ProcessorApprovalCode")
									{
										iPGApiOrderResponse.ProcessorApprovalCode = value;
									}
									else if (elementName == "ProcessorResponseCode")
									{
										iPGApiOrderResponse.ProcessorResponseCode = value;
									}
									else if (elementName == "ProcessorResponseMessage")
									{
										iPGApiOrderResponse.ProcessorResponseMessage = value;
									}
									else if (elementName == "TDate")
									{
										iPGApiOrderResponse.TDate = value;
									}
								}
								break;
							}
							}
						}
					}
					catch (Exception)
					{
						iPGApiOrderResponse = null;
					}
				}
			}
			return iPGApiOrderResponse;
		}

        public override ExternalUPGResponseBase SendMessage(ExternalUPGRequestBase Message)
        {
            throw new NotImplementedException();
        }
    }
}
