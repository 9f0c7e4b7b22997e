/*
 * Keeps one TCP connection, optionally under TLS, to a host through a singleton and static client
 * and stream fields, and exchanges messages framed by a 2-byte big-endian length. Configure must
 * run before the first send, because every send goes through CheckConnection, which retries
 * Connect until it succeeds. SendMessage writes and then reads on the caller's thread.
 * SendMessageOnRefund registers a wait entry keyed by the reply's field 11, writes, and leaves
 * reading to one background loop that hands each reply to its entry.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Common.Constants;
using Common.Exceptions;
using Common.Message.IntegrationMessages;
using SOLRANEX.ISOEngine;
using Framework.Manager;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using SOLRANEX.HostsCommunicatorEngine.NPSCommunicatorMessage;
using SOLRANEX.Utilities;

namespace SOLRANEX.HostsCommunicatorEngine
{
	public class mVisaCommunicator
	{
        /// <summary>
        /// Static, so every caller shares one connection; ConnectToHost replaces the client on each
        /// attempt.
        /// </summary>
        private static TcpClient hostClient = null;
        public static Stream hostStream = null;
        /// <summary>
        /// Pending refunds keyed by the field 11 value of their expected reply; an entry's
        /// IsoMessage stays null until the reader stores that reply.
        /// </summary>
        public static ConcurrentDictionary<String, ManualResetEventsAdditionalData> ManualResetEvents = new ConcurrentDictionary<String, ManualResetEventsAdditionalData>();
        public long CommunicationLogId { get; set; }
        public int HostID { get; set; }
        public string HostName { get; set; }
        public string ServerIP { get; set; }
        public int ServerPort { get; set; }
        public bool IsSSLEnabled { get; set; }
        public bool IsMiGSEnabled { get; set; }
        public MessageFormat MessageFormat { get; set; }
        public MessageType MessageType { get; set; }
        public int ConnectionTimeout { get; set; }
        public int ReadTimeout { get; set; }
        public int WriteTimeout { get; set; }
        public string SSLCertFile { get; set; }
        public string SSLCertPassword { get; set; }
        public bool Isconnected { get; set; }
        public byte[] SSLCertData { get; set; }
        public int? ServerPort2 { get; set; }
        public string ServerIP2 { get; set; }
		private static mVisaCommunicator _instance;
        /// <summary>
        /// _lock guards singleton creation and writes to hostStream, and is held through
        /// CheckConnection's retry loop. _readerLock guards _isReading so that at most one reader
        /// loop runs.
        /// </summary>
        private static object _lock = new object();
        private static object _readerLock = new object();
        private static bool _isReading;
        /// <summary>
        /// Address last connected to. TLS authentication uses it as the target host, so the server
        /// certificate must match it.
        /// </summary>
        private string _connectedHost;
        private X509Certificate2 _clientCertificate;

		private mVisaCommunicator()
		{
		}

		public static mVisaCommunicator Instance
		{
			get
			{
				// Double-checked, so the lock is taken only while no instance exists.
				if (_instance == null)
				{
					lock (_lock)
					{
						if (_instance == null)
							_instance = new mVisaCommunicator();
					}
				}
				return _instance;
			}
		}

        public void RemoveFromManualResetEvents(String key)
        {
            // The predicate stores each comparison in isFound, and FirstOrDefault stops at the
            // first match. So isFound is true only when the key exists, and stays false on an
            // empty dictionary. The two methods below use the same test.
            bool isFound = false;
            var kvp = ManualResetEvents.FirstOrDefault(s => isFound = s.Key == key);
            if (isFound)
                ManualResetEvents.TryRemove(key, out ManualResetEventsAdditionalData t);
        }

        public ManualResetEvent GetManualResetEvent(String key)
        {
            bool isFound = false;
            var kvp = ManualResetEvents.FirstOrDefault(s => isFound = s.Key == key);
            if (isFound)
                return kvp.Value.ManualResetEvent;
            return null;
        }

        public void SetIsoMessageToManualResetEvent(String key, IsoMessage isoMessage)
        {
            bool isFound = false;
            var kvp = ManualResetEvents.FirstOrDefault(s => isFound = s.Key == key);
            if (isFound)
                kvp.Value.IsoMessage = isoMessage;
        }

        public bool IsFoundManualResetEvents()
        {
            return ManualResetEvents.Any();
        }

        /// <summary>
        /// Writes, then does one read on the calling thread. The result holds every whole frame
        /// that read gathered, or null when no bytes came or a non-IO error occurred; an
        /// IOException is rethrown.
        /// </summary>
        public List<IsoMessage> SendMessageOnConnected(IsoMessageReq Message, MessageFormat msgFormat = MessageFormat.MWIso)
        {
            SendMessage(Message.MessageBuffer);
            List<IsoMessage> messagesList = ReadMessage(msgFormat);
            return messagesList;
        }

        public List<IsoMessage> SendMessage(IsoMessageReq Message, MessageFormat msgFormat= MessageFormat.MWIso)
        {
            List<IsoMessage> messagesList = SendMessageOnConnected(Message, msgFormat);
            return messagesList;
        }

        /// <summary>
        /// manualResetEventName must be unique among pending refunds and equal the field 11 value
        /// of the expected reply, because the reader finds entries by that field.
        /// </summary>
        public IsoMessage SendMessageOnRefund(IsoMessageReq Message, string manualResetEventName)
        {
            var manualResetEvent = new ManualResetEvent(false);
            // Registered before the write so that an immediate reply finds its entry; TryAdd keeps
            // an existing entry with the same name.
            ManualResetEvents.TryAdd(manualResetEventName, new ManualResetEventsAdditionalData { ManualResetEvent = manualResetEvent, IsoMessage = null });
            SendMessage(Message.MessageBuffer);
            StartReader();
            // Waits at most ReadTimeout milliseconds (30000 gives 30 s). The return value is
            // ignored; the outcome depends only on whether the entry holds a message.
            manualResetEvent.WaitOne(TimeSpan.FromMilliseconds(ReadTimeout));
            bool found = false;
            // An absent name gives a default pair with a null key, so the key comparison tells
            // whether the entry exists.
            var kvp = ManualResetEvents.FirstOrDefault(s => s.Key == manualResetEventName);
            if (kvp.Key == manualResetEventName)
                found =true;
            IsoMessage responseIsoMessage = null;
            if (found)
            {
                if (kvp.Value != null)
                {
                    responseIsoMessage = kvp.Value.IsoMessage;
                }
            }            
            if (responseIsoMessage != null)
            {
                ManualResetEvents.TryRemove(manualResetEventName, out ManualResetEventsAdditionalData t);
                return responseIsoMessage;
            }
            else
            {
                // Removed on timeout too, so the reader can stop, and a late reply is logged and
                // dropped.
                RemoveFromManualResetEvents(manualResetEventName);
                throw new SOLRANEXBusinessException("Issuer Not Responding");
            }
        }

		public bool Connect()
		{
			try
			{
                // A new connection is built only when none exists or the current one reports not
                // connected; otherwise the flag is simply set.
                if (hostClient == null || (hostClient != null && hostClient.Connected == false))
                {
                    NetworkStream ns = null;

                    SslStream secureStream = null;

                    RoutingResult connectStatus = ConnectToHost(true);
                    if (connectStatus == RoutingResult.Failed)
                    {
                        Isconnected = false;
                        return Isconnected;
                    }

                    ns = hostClient.GetStream();
                    ns.ReadTimeout = ReadTimeout;
                    ns.WriteTimeout = WriteTimeout;
                    hostStream = ns;

                    if (IsSSLEnabled)
                    {
                        secureStream = new SslStream(ns, false, new RemoteCertificateValidationCallback(ValidateServerCertificate), loadcert);
                        var certs = new X509Certificate2Collection();
                        certs.Add(ClientCertificate());
                        // TLS 1.2 only, with the cached client certificate; a failure throws into
                        // the catch below.
                        secureStream.AuthenticateAsClient(_connectedHost, certs, SslProtocols.Tls12, false);
                        hostStream = secureStream;
                    }
                }
                Isconnected = true;
			}
			catch (Exception Ex)
			{
                // Any failure closes the client and leaves Isconnected false for CheckConnection
                // to retry.
                LogManager.LogException(Ex, CommunicationLogId);
                Disconnect();
                Isconnected = false;
			}
			return Isconnected;
		}

		private X509Certificate2 loadcert(object sender, string targetHost, X509CertificateCollection localCertificates, X509Certificate remoteCertificate, string[] acceptableIssuers)
		{
			return ClientCertificate();
		}

		/// <summary>
		/// The client certificate, loaded from the PFX bytes once for every connection.
		/// </summary>
		private X509Certificate2 ClientCertificate()
		{
			// Built on the first call and kept for the life of the instance. All later connections
			// reuse it, and later changes to SSLCertData or SSLCertPassword have no effect.
			return _clientCertificate ?? (_clientCertificate = new X509Certificate2(SSLCertData, SSLCertPassword, X509KeyStorageFlags.MachineKeySet));
		}

		private static bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
		{
			// Accepts a certificate only when both its chain and its host name validate.
			return sslPolicyErrors == SslPolicyErrors.None;
		}

		public bool Disconnect()
		{
			try
			{
                if (hostClient != null)
                {
                    hostClient.Close();
                }
                Isconnected = false;
			}
			catch (Exception Ex)
			{
                LogManager.LogException(Ex);
			}
			// Returns true even when closing throws; the error is only logged.
			return true;
		}

		/// <summary>
		/// Copies only the endpoint, timeout, format, SSL and certificate settings. Call it before
		/// the first send, since CheckConnection retries with whatever is set.
		/// </summary>
		public void Configure(HostsCommunicator conf)
		{
			this.MessageType = conf.MessageType;
			this.HostID = conf.HostID;
			this.HostName = conf.HostName;
			this.ConnectionTimeout = conf.ConnectionTimeout;
			this.ReadTimeout = conf.ReadTimeout;
			this.WriteTimeout = conf.WriteTimeout;
			this.MessageFormat = conf.MessageFormat;
			this.IsSSLEnabled = conf.IsSSLEnabled;
            this.IsMiGSEnabled = conf.IsMiGSEnabled;
			this.ServerIP = conf.ServerIP;
			this.ServerPort = conf.ServerPort;
            this.ServerIP2 = conf.ServerIP2;
            this.ServerPort2 = conf.ServerPort2;
			this.SSLCertData = conf.SSLCertData;
			this.SSLCertPassword = conf.SSLCertPassword;
		}

		public void SendMessage(string message)
		{
			byte[] data = System.Text.Encoding.ASCII.GetBytes(message);
			SendMessage(data);
		}

		public void SendMessage(byte[] messageBuffer)
		{
			try
			{
                CheckConnection();
                // The length only: the message holds card data.
                LogManager.LogMessage(string.Format("Outgoing Message: {0} bytes", messageBuffer.Length), 3);
                // Held so that concurrent writes, and a reconnect, cannot interleave on the
                // stream.
                lock (_lock)
                {
                    hostStream.Write(messageBuffer, 0, messageBuffer.Length);
                }
			}
			catch (IOException)
			{
				// A failed write reconnects for later calls; this buffer is not written again, and
				// no exception reaches the caller.
				Disconnect();
                CheckConnection();
			}
		}

        public bool CheckConnection()
        {
            lock (_lock)
            {
                // No retry limit: it loops with a 30-second pause. Because _lock is held, writers
                // on other threads wait meanwhile.
                if (!this.Isconnected)
                {
                    while (!this.Isconnected)
                    {
                        LogManager.LogMessage("Disconnected from mVisa, Start connecting mVisa", 3);
                        this.Connect();
                        if (this.Isconnected)
                            break;
                        LogManager.LogMessage("couldn't connect to mVisa server, retrying after 30 sec.", 3);
                        Thread.Sleep(TimeSpan.FromSeconds(30));
                    }
                    LogManager.LogMessage("connected to mVisa", 3);
                }
            }
            return this.Isconnected;
        }

		public List<IsoMessage> ReadMessage(MessageFormat msgFormat = MessageFormat.MWIso)
		{
			try
			{
                var responseBytes = new byte[9999];
                int responseLength = hostStream.Read(responseBytes, 0, responseBytes.Length);
                // Keeps reading while the last read returned bytes and MissingLength reports more
                // to come, growing the buffer as needed. Example: header 0x00 0x64 announces 100
                // body bytes; if the first read got 60 bytes, 42 are missing, and the next read
                // asks for at most 42. Further passes follow if it returns fewer.
                for (int missing, read = responseLength; read > 0 && (missing = MissingLength(responseBytes, responseLength)) > 0; responseLength += read)
                {
                    if (responseLength + missing > responseBytes.Length) Array.Resize(ref responseBytes, responseLength + missing);
                    read = hostStream.Read(responseBytes, responseLength, missing);
                }
                var messageBytes = new byte[responseLength];
                Array.Copy(responseBytes, messageBytes, responseLength);
                return AfterReading(messageBytes, responseLength, msgFormat);
            }
            catch (IOException Ex)
			{
                // A timeout or broken stream marks the link down, closes it and rethrows; the
                // refund reader then stops.
                Isconnected = false;
                Disconnect();
                throw Ex;
            }
			catch (Exception Ex)
			{
                LogManager.LogException(Ex, CommunicationLogId);
                CheckConnection();
			}
			return null;
		}

        /// <summary>
        /// Async twin of ReadMessage for the refund reader. It always parses as MWIso and, given
        /// CancellationToken.None, is never cancelled.
        /// </summary>
        public async Task<List<IsoMessage>> ReadMessageAsync(CancellationToken cancellationToken)
        {
            try
            {
                var responseBytes = new byte[9999];
                int responseLength = await hostStream.ReadAsync(responseBytes, 0, responseBytes.Length, cancellationToken);
                for (int missing, read = responseLength; read > 0 && (missing = MissingLength(responseBytes, responseLength)) > 0; responseLength += read)
                {
                    if (responseLength + missing > responseBytes.Length) Array.Resize(ref responseBytes, responseLength + missing);
                    read = await hostStream.ReadAsync(responseBytes, responseLength, missing, cancellationToken);
                }
                var messageBytes = new byte[responseLength];
                Array.Copy(responseBytes, messageBytes, responseLength);
                return AfterReading(messageBytes, responseLength);
            }
            catch (IOException Ex)
            {
                Isconnected = false;
                Disconnect();
                throw Ex;
            }
            catch (Exception Ex)
            {
                LogManager.LogException(Ex, CommunicationLogId);
                CheckConnection();
            }
            return null;
        }

        /// <summary>
        /// Starts the reader of the refunds' replies unless it runs.
        /// </summary>
        private void StartReader()
        {
            // Checked and set under the same lock the reader uses when it decides to stop. So a
            // refund added after the loop exits starts a new loop instead of going unread.
            lock (_readerLock)
            {
                if (_isReading)
                    return;
                _isReading = true;
            }
            Task.Run(ReadRefundRepliesAsync);
        }

        /// <summary>
        /// Reads while a refund waits for its reply (one with no reply yet), puts each reply on the event of the refund
        /// that its field 11 names and signals it; a reply that names no waiting refund is logged and dropped.
        /// </summary>
        private async Task ReadRefundRepliesAsync()
        {
            List<IsoMessage> messagesList = new List<IsoMessage>();
            while (true)
            {
                lock (_readerLock)
                {
                    // Stops when a read yielded null or no entry awaits a reply, clearing
                    // _isReading in the same step. Refunds still waiting after a failed read time
                    // out unless a new refund starts a reader.
                    _isReading = messagesList != null && IsFoundManualResetEvents() && ManualResetEvents.Values.Any(s => s.IsoMessage == null);
                    if (!_isReading)
                        return;
                }
                try
                {
                    messagesList = await ReadMessageAsync(CancellationToken.None);
                }
                catch (IOException)
                {
                    messagesList = null;
                }
                foreach (var isoMessage in messagesList ?? new List<IsoMessage>())
                {
                    string key = isoMessage.GetField(11);
                    var manualResetEvent = GetManualResetEvent(key);
                    if (manualResetEvent == null)
                    {
                        LogManager.LogMessage(string.Format("Dropped mVisa reply for no waiting refund: {0}", key), 3);
                        continue;
                    }
                    // Stored before Set, so the woken refund finds its message.
                    SetIsoMessageToManualResetEvent(key, isoMessage);
                    manualResetEvent.Set();
                }
            }
        }

        private List<IsoMessage> AfterReading(byte[] responseBuffer, int receivedLength, MessageFormat msgFormat = MessageFormat.MWIso)
        {
            List<IsoMessage> messagesList = new List<IsoMessage>();
            // Returns null for zero bytes, unlike the empty list returned when bytes came but no
            // frame parsed. A frame that fails to parse is logged and skipped.
            if (receivedLength == 0){
                return null;
            }
            LogManager.LogMessage(string.Format("Incoming Message: {0} bytes", receivedLength), 3);
            var buffersList = GetAllISOResponses(responseBuffer, receivedLength);
            foreach (var buffer in buffersList)
            {
                try
                {
                    var isoRes = MessageFactory.Instance.ParseMessage(buffer, msgFormat , false);
                    messagesList.Add(isoRes);
                }
                catch (Exception Ex)
                {
                    LogManager.LogException(Ex);
                }
            }
            return messagesList;
        }

        /// <summary>
        /// The bytes still to come of the last framed message read (its 2-byte length or its body);
        /// 0 when every message read is whole.
        /// </summary>
        private static int MissingLength(byte[] isobytes, int readLen)
        {
            // Walks frames by their 2-byte big-endian lengths. Ending past readLen means the last
            // body is short by i - readLen; ending below readLen means one length byte is missing.
            // Example: a first frame of length 59 ends at i = 61; with readLen = 62, one header
            // byte of the next frame is missing, so 1 is returned.
            int i = 0;
            while (i + 2 <= readLen)
                i += 2 + (isobytes[i] << 8 | isobytes[i + 1]);
            return i > readLen ? i - readLen : readLen - i;
        }

        private static List<byte[]> GetAllISOResponses(byte[] isobytes, int readLen)
        {
            List<byte[]> res = new List<byte[]>();
            int i = 0;
            while (i < readLen)
            {
                // Needs both header bytes and at least one body byte. An incomplete frame, here or
                // below, ends the walk, and its bytes are discarded.
                if (i + 2 < readLen)
                {
                    var lenbyte = isobytes.Skip(i).Take(2).ToArray();
                    var len = HexConverter.ByteArrayToString(lenbyte);
                    var length = Convert.ToInt32(len, 16);
                    i += 2;
                    if (i + length > readLen) break;
                    var message = isobytes.Skip(i).Take(length).ToArray();
                    // A trailing byte rendered as "03" is left out of the frame, while the walk
                    // still advances by the full length.
                    if (HexConverter.ByteArrayToString(new byte[] { message[message.Length - 1] }) == "03")
                        message = isobytes.Skip(i).Take(length - 1).ToArray();
                    res.Add(message);
                    i += length;
                }
                else {
                    break;
                }
            }
            return res;
        }

        private RoutingResult ConnectToHost(bool isMainServerIp)
        {
            RoutingResult connectStatus = RoutingResult.Failed;
            IPHostEntry localMachineInfo = Dns.GetHostEntry(Dns.GetHostName());
            IPAddress myIpAddress = null;
            if (isMainServerIp)
            {
                if (!string.IsNullOrEmpty(ServerIP))
                {
                    myIpAddress = localMachineInfo.AddressList.FirstOrDefault(a => a.ToString().StartsWith(ServerIP.Substring(0, ServerIP.IndexOf(".", ServerIP.IndexOf(".")))));
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(ServerIP2))
                {
                    myIpAddress = localMachineInfo.AddressList.FirstOrDefault(a => a.ToString().StartsWith(ServerIP2.Substring(0, ServerIP2.IndexOf(".", ServerIP2.IndexOf(".")))));
                }
            };
            if (myIpAddress == null)  
                myIpAddress = IPAddress.Any;
            
            IPEndPoint localEndPoint = new IPEndPoint(myIpAddress, 0);
            hostClient = new TcpClient();
            hostClient.Client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            hostClient.Client.Bind(localEndPoint);
            IAsyncResult result = null;
            try
            {
                if (isMainServerIp)
                {
                    result = hostClient.BeginConnect(ServerIP, ServerPort, null, null);
                }
                else
                {
                    if (ServerIP2 != null && ServerPort2 != null && ServerPort2 > 0)
                    {
                        result = hostClient.BeginConnect(ServerIP2, ServerPort2.Value, null, null);
                    }
                    else
                    {
                        connectStatus = RoutingResult.Failed;
                        return connectStatus;
                    }
                }
                // On timeout after ConnectionTimeout milliseconds, the client is closed and the
                // throw is handled by the catch below like any connect error.
                if (!result.AsyncWaitHandle.WaitOne(TimeSpan.FromMilliseconds(ConnectionTimeout), false))
                {
                    hostClient.Close();
                    throw new SOLRANEXSystemException(MwServerConstants.ServerConnectionError);
                }
                hostClient.EndConnect(result);
                _connectedHost = isMainServerIp ? ServerIP : ServerIP2;
                connectStatus = RoutingResult.Succeeded;
            }
            catch (Exception Ex)
            {
                LogManager.LogException(Ex, CommunicationLogId);
                Disconnect();
                // A failed primary recurses once for the secondary, which is tried only if
                // ServerIP2 and a positive ServerPort2 are set.
                if (isMainServerIp)
                {
                    connectStatus = ConnectToHost(false);
                }
                else {
                    connectStatus = RoutingResult.Failed;
                }
            }
            return connectStatus;
        }
	}
}
