/*
 * Exchanges length-prefixed ISO 8583 messages with a host over TCP, optionally under TLS, through
 * one connection held in static fields. SendMessage writes the request once CheckConnection has a
 * connection, retrying Connect, which tries the main host and then the backup. ReadMessage then
 * reads one framed reply, closes the connection and hands the bytes to AfterReading. AfterReading
 * turns the reply into hex text, RectifyResponse rewrites the length prefixes of some variable
 * fields, and the message factory parses the result. Configure must run before the first send,
 * since the host addresses, ports, timeouts and certificate all come from it.
 */
using Framework.Definitions;
using Framework.Manager;
using SOLRANEX.ISOEngine;
using SOLRANEX.ISOEngine.Parsing;
using Common.Constants;
using Common.DALEntities;
using Common.Exceptions;
using Common.Message.IntegrationMessages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Net.Sockets;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Net.Security;
using System.Security.Authentication;
using Common.Message.IntegrationMessages.MW;

namespace SOLRANEX.HostsCommunicatorEngine
{
    public class EBSCommunicator : HostsCommunicatorWithVariables
    {
        #region Control Method
        /// <summary>
        /// _hostClient and hostStream are static, so every instance of this class shares the one
        /// socket and the stream over it. hostStream is either the raw NetworkStream or, with TLS,
        /// the SslStream wrapped around it.
        /// </summary>
        static TcpClient _hostClient = null;
        public static Stream hostStream = null;
        /// <summary>
        /// Fields whose variable-length prefix RectifyResponse rewrites before parsing, handled in
        /// this list's order rather than by field number.
        /// </summary>
        private readonly List<ISOFields> _malformedFields = new List<ISOFields>() { ISOFields.AccountNumber, ISOFields.DataNationalUseISO, ISOFields.PinData, ISOFields.DataPrivateUsageISO };
        public EBSCommunicator()
        {

        }
        /// <summary>
        /// Guards instance creation, each send-and-read exchange and CheckConnection. Monitor locks
        /// are reentrant, so CheckConnection can take it again on a thread where SendMessage
        /// already holds it.
        /// </summary>
        private static object _lock = new object();
        private static EBSCommunicator _instance;

        /// <summary>
        /// Created lazily, once, with no host settings; Configure supplies the values Connect and
        /// ConnectToHost use.
        /// </summary>
        public static EBSCommunicator Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                            _instance = new EBSCommunicator();
                    }
                }
                return _instance;
            }
        }
        /// <summary>
        /// Counts attempts in the current CheckConnection round; it is static and reset to zero
        /// when the round ends.
        /// </summary>
        private static int TrialCount { get; set; } = 0;
        /// <summary>
        /// The address ConnectToHost actually reached, main or backup; Connect gives it to TLS as
        /// the expected server name.
        /// </summary>
        private string _connectedHost;
        private X509Certificate2 _clientCertificate;

        /// <summary>
        /// Copies the host settings from conf into this instance. Nothing connects here, and a
        /// certificate already cached by ClientCertificate is kept.
        /// </summary>
        public void Configure(HostsCommunicator conf)
        {
            MessageType = conf.MessageType;
            HostID = conf.HostID;
            HostName = conf.HostName;
            ConnectionTimeout = conf.ConnectionTimeout;
            ReadTimeout = conf.ReadTimeout;
            WriteTimeout = conf.WriteTimeout;
            MessageFormat = conf.MessageFormat;
            IsSSLEnabled = conf.IsSSLEnabled;
            ServerIP = conf.ServerIP;
            ServerPort = conf.ServerPort;
            IsMiGSEnabled = conf.IsMiGSEnabled;
            ServerIP2 = conf.ServerIP2;
            ServerPort2 = conf.ServerPort2;
            SSLCertData = conf.SSLCertData;
            SSLCertPassword = conf.SSLCertPassword;
        }

        /// <summary>
        /// Any failure, including an IOException rethrown by ReadMessage, is logged here and
        /// becomes a null response. Exchanges run one at a time over the shared connection.
        /// </summary>
        public override ExternalResponseBase SendMessage(ExternalRequestBase message)
        {
            try
            {
                // A request that is not an IsoMessageReq throws InvalidCastException here, which
                // the catch turns into a null result.
                IsoMessageReq isoMessageRequest = (IsoMessageReq)message;
                // Holding the lock over both the write and the read keeps a second caller from
                // sending before this reply has been read, so a reply is not read by the wrong
                // request.
                lock (_lock)
                {
                    SendMessage(isoMessageRequest.MessageBuffer);
                    var receivedMessage = (ExternalResponseBase)ReadMessage(Common.Constants.MessageFormat.ISO);
                    return receivedMessage;
                }
            }
            catch (Exception exc)
            {
                LogManager.LogMessage(exc.ToString(), 13);
            }
            return null;
        }
        /// <summary>
        /// Each exchange uses its own connection. The reply, its 2-byte length and that many bytes,
        /// is read whole; then the stream and socket are closed, so the next send reconnects
        /// through CheckConnection.
        /// </summary>
        public ISOEngine.IsoMessage ReadMessage(Common.Constants.MessageFormat msgFormat = Common.Constants.MessageFormat.ISO)
        {
            try
            {
                byte[] buffer = new byte[512];
                // A zero-byte read leaves i at 0, and AfterReading then returns null. With
                // ReadTimeout set, a read that runs too long throws IOException.
                int i = hostStream.Read(buffer, 0, buffer.Length);
                // The first two bytes are a big-endian body length, and expected counts them plus
                // the body. Example: a reply starting 0x01 0x2C gives 2 + 300 = 302, which fits
                // the 512-byte buffer; 0x03 0x00 gives 770, so the buffer grows to 770. With fewer
                // than 2 bytes, expected equals i and no further reads happen.
                int expected = i < 2 ? i : 2 + (buffer[0] << 8 | buffer[1]);
                if (buffer.Length < expected) Array.Resize(ref buffer, expected);
                // Keeps reading into the rest of the buffer until expected bytes are in or a read
                // returns 0. i ends as the count actually received, and that count is what
                // AfterReading parses.
                for (int read = i; read > 0 && i < expected; i += read)
                    read = hostStream.Read(buffer, i, expected - i);
                if (hostStream != null) hostStream.Close();
                Disconnect();
                return AfterReading(buffer, i, msgFormat);
            }
            catch(IOException Ioex)
            {
                // Dropping the connection before rethrowing makes the next CheckConnection
                // reconnect instead of reusing a broken socket.
                Isconnected = false;
                Disconnect();
                throw Ioex;
            }
            catch (Exception exc)
            {
                LogManager.LogException(exc);
            }
            // Errors other than IOException are logged and yield null.
            return null;
        }

        public void SendMessage(string message)
        {
            byte[] msg = Encoding.ASCII.GetBytes(message);
            SendMessage(msg);
        }

        public void SendMessage(byte[] buffer)
        {
            CheckConnection();
            hostStream.Write(buffer, 0, buffer.Length);
        }
        /// <summary>
        /// Returns at once when already connected; otherwise it keeps calling Connect and sleeps 5
        /// seconds after each failure. TrialCount runs from 1 to 11 before the while test fails, so
        /// up to 11 attempts and about 55 seconds of sleep pass before it returns false. All of
        /// this happens under _lock, so other exchanges wait.
        /// </summary>
        public bool CheckConnection()
        {
            lock (_lock)
            {
                if (!Isconnected)
                {
                    while (TrialCount <= 10)
                    {
                        TrialCount++;
                        LogManager.LogMessage("EBS Start connecting", 13);
                        Connect();
                        if (Isconnected) break;
                        LogManager.LogMessage("couldn't connect to EBS server, retrying after 5 sec.", 13);
                        Thread.Sleep(TimeSpan.FromSeconds(5));
                    }
                    TrialCount = 0;
                    if (Isconnected)
                    {
                        LogManager.LogMessage("connected to EBS", 13);
                    }
                }
            }
            return Isconnected;
        }
        private ISOEngine.IsoMessage AfterReading(byte[] buffer, int len, Common.Constants.MessageFormat msgFormat = Common.Constants.MessageFormat.ISO)
        {
            // No bytes read means no message.
            if (len == 0) return null;
            ISOEngine.IsoMessage message = null;
            string msgHex = null;
            LogManager.LogMessage("BitConverter Read First : " + len + " bytes", 13);
            //replace -
            msgHex = BitConverter.ToString(buffer, 0, len).Replace("-", "");
            if (!string.IsNullOrEmpty(msgHex))
            {
                // Only the length, TPDU, type and bitmap: the fields hold card data.
                LogManager.LogMessage("EBS Messages Receive Res:" + msgHex.Substring(0, Math.Min(34, msgHex.Length)), 13);
                try
                {
                    msgHex = RectifyResponse(msgHex);
                    // The parser gets the characters of the hex text as bytes, not the raw reply
                    // bytes.
                    var hostMessage = Encoding.UTF8.GetBytes(msgHex);
                    message = ISOEngine.MessageFactory.Instance.ParseMessage(hostMessage, Common.Constants.MessageFormat.ISO, false);
                }
                catch (Exception ex)
                {
                    // A parse failure, including one thrown from RectifyResponse, is logged and
                    // leaves message null.
                    LogManager.LogException(ex);
                }
            }
            return message;
        }

        /// <summary>
        /// Works on the hex text, where characters 0-3 are the length, 14-17 the message type and
        /// 18-33 the 64-bit primary bitmap, with field data starting at 34. For each listed field
        /// that is present, it finds the field's start by adding up the sizes of the present fields
        /// before it. It then edits that field's length prefix in place.
        /// </summary>
        private string RectifyResponse(string response)
        {
            List<int> currentFields = new List<int>();
            Dictionary<int, FieldParseInfo> fieldsInMap = new Dictionary<int, FieldParseInfo>();
            StringBuilder strBuilder = new StringBuilder(response);

            ISOEngine.MessageFormatTemplates templates = ISOEngine.MessageFactory.Instance.MessageFormateTemplateList[Common.Constants.MessageFormat.ISO];
            int startPos = 1;
            // Each of the 16 bitmap hex digits gives 4 fields, highest bit first, numbered from 1.
            // Example: a first digit of '7' (0111) marks fields 2, 3 and 4 present and field 1
            // absent. Only the primary bitmap is read, so field numbers stop at 64.
            for (int i = 18; i < 34; i++)
            {
                char c = Char.ToUpper(response[i]);
                int b = c < 'A' ? c - '0' : 10 + c - 'A';
                if ((b & 0x08) > 0)
                    currentFields.Add(startPos++);
                else
                    startPos++;
                if ((b & 0x04) > 0)
                    currentFields.Add(startPos++);
                else
                    startPos++;
                if ((b & 0x02) > 0)
                    currentFields.Add(startPos++);
                else
                    startPos++;
                if ((b & 0x01) > 0)
                    currentFields.Add(startPos++);
                else
                    startPos++;
            }
            // The type picks the template whose TypeStr matches. If none matches, fieldsInMap
            // stays empty, and the first lookup below, reached only when a listed field is
            // present, throws KeyNotFoundException, which AfterReading logs.
            string msgType = response.Substring(14, 4);
            foreach (var m in templates.TypeTemplates)
            {
                if (msgType == m.Value.TypeStr)
                {
                    fieldsInMap = templates.ParseMap[m.Value.Type];
                    break;
                }
            }

            foreach (var fieldId in _malformedFields)
            {
                if (!currentFields.Contains((int)fieldId))
                    continue;

                // startPos is recomputed from the start of field data for each listed field,
                // against the response as already edited for earlier ones.
                startPos = 34;
                foreach (var crrField in currentFields)
                {
                    if (crrField == (int)fieldId)
                        break;
                    FieldParseInfo fieldInfo = fieldsInMap[crrField];
                    // Fixed types advance by their template Length. An LLVAR carries a 2-digit
                    // length and an LLLVAR a 4-digit one, and an odd length adds one pad digit.
                    // Example: LLVAR "19" advances 2 + 19 + 1 = 22 characters, and LLLVAR "0150"
                    // advances 4 + 150 = 154. Types outside these branches add nothing.
                    if (fieldInfo.Type == IsoType.BINARY || fieldInfo.Type == IsoType.NUMERIC || fieldInfo.Type == IsoType.STRING)
                        startPos += fieldInfo.Length;
                    else if (fieldInfo.Type == IsoType.LLVAR)
                    {
                        int length = Convert.ToInt32(response.Substring(startPos, 2));
                        startPos += length % 2 == 0 ? length + 2 : (length + 2 + 1);
                    }
                    else if (fieldInfo.Type == IsoType.LLLVAR)
                    {
                        int length = Convert.ToInt32(response.Substring(startPos, 4));
                        startPos += length % 2 == 0 ? length + 4 : (length + 4 + 1);
                    }
                }
                var f = fieldsInMap[(int)fieldId];
                if (f.Type == IsoType.LLVAR)
                {
                    int varLen = Convert.ToInt32(response.Substring(startPos, 2));
                    // An odd LLVAR length is raised by one so it counts the pad digit, so "19"
                    // becomes "20"; an even one is left alone.
                    if (varLen % 2 != 0)
                    {
                        varLen++;
                        strBuilder.Remove(startPos, 2).Insert(startPos, varLen.ToString().PadLeft(2, '0'));
                        response = strBuilder.ToString();
                        strBuilder = new StringBuilder(response);
                    }
                }
                else if (f.Type == IsoType.LLLVAR)
                {
                    // An LLLVAR length is always doubled, whatever its parity, so "0012" becomes
                    // "0024".
                    int varLen = Convert.ToInt32(response.Substring(startPos, 4));
                    varLen = varLen * 2;
                    strBuilder.Remove(startPos, 4).Insert(startPos, varLen.ToString().PadLeft(4, '0'));
                    response = strBuilder.ToString();
                    strBuilder = new StringBuilder(response);
                }
            }

            // The 4-digit length prefix is replaced by the literal "ISO", so "003060000000..."
            // becomes "ISO60000000...".
            response = "ISO" + response.Substring(4);
            return response;
        }

        #endregion
        #region Connection Methods
        /// <summary>
        /// If the static client already reports Connected, nothing is rebuilt and the existing
        /// hostStream is kept. Otherwise ConnectToHost opens a new socket and a fresh stream is
        /// wrapped around it.
        /// </summary>
        public override bool Connect()
        {
            try
            {
                if ((_hostClient == null) || (!_hostClient.Connected))
                {
                    // no connection exists, so create new one
                    NetworkStream networkStream = null;
                    SslStream sslStream = null;
                    RoutingResult rslt = ConnectToHost(true);
                    // Only NoConnectionAvailable counts as failure here; a success on the main
                    // host and a success on the backup both report ConnectedToMasterHost.
                    if (rslt == RoutingResult.NoConnectionAvailable)
                    {
                        Isconnected = false;
                        return Isconnected;
                    }
                    LogManager.LogMessage("connected to EBS", 13);
                    networkStream = _hostClient.GetStream();
                    // Both timeouts are in milliseconds. A read that runs past ReadTimeout throws
                    // IOException, which ReadMessage treats as a lost connection.
                    networkStream.ReadTimeout = ReadTimeout;
                    networkStream.WriteTimeout = WriteTimeout;
                    hostStream = networkStream;
                    // With TLS, hostStream becomes the SslStream over the socket. Only TLS 1.2 is
                    // offered and revocation is not checked. The name checked against the server
                    // certificate is that of the host reached, the main or the backup.
                    if (IsSSLEnabled)
                    {
                        // ValidateServerCertificate decides whether the server is accepted, and
                        // Loadcert supplies the client certificate; the same certificate is also
                        // passed in certCollection.
                        sslStream = new SslStream(networkStream, false, new RemoteCertificateValidationCallback(ValidateServerCertificate), new LocalCertificateSelectionCallback(Loadcert));
                        X509Certificate2Collection certCollection = new X509Certificate2Collection();
                        certCollection.Add(ClientCertificate());
                        sslStream.AuthenticateAsClient(_connectedHost, certCollection, SslProtocols.Tls12, checkCertificateRevocation: false);
                        hostStream = sslStream;
                    }
                }
                Isconnected = true;
            }
            catch (Exception ex)
            {
                // Any failure, including a rejected TLS handshake, closes the socket and reports
                // not connected, so CheckConnection tries again.
                LogManager.LogException(ex, CommunicationLogId);
                Disconnect();
                Isconnected = false;
            }
            return Isconnected;
        }
        /// <summary>
        /// Closes the static client that every instance shares. It returns true even when Close
        /// throws.
        /// </summary>
        public override bool Disconnect()
        {
            try
            {
                if (_hostClient != null)
                {
                    _hostClient.Close();
                }
                Isconnected = false;
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex);
            }
            return true;
        }
        /// <summary>
        /// Binds a fresh socket to a local address chosen to match the target, then connects within
        /// ConnectionTimeout milliseconds. A failure on the main host lands in the catch, which
        /// makes one call with isMainServerIp false for the backup. A backup with no address or no
        /// positive port, or a failed backup, gives NoConnectionAvailable.
        /// </summary>
        private RoutingResult ConnectToHost(bool isMainServerIp)
        {
            RoutingResult rslt = RoutingResult.FailConnectingToAnyIP;
   
            IPHostEntry localMachineInfo = Dns.GetHostEntry(Dns.GetHostName());
            IPAddress ip=null;
            if (isMainServerIp)
            {
                if (!string.IsNullOrEmpty(this.ServerIP))
                    ip = localMachineInfo.AddressList.FirstOrDefault(a => a.ToString().StartsWith(ServerIP.Substring(0, ServerIP.IndexOf(".", ServerIP.IndexOf(".")))));
            }
            else
            {
                if (!string.IsNullOrEmpty(ServerIP2))
                    ip = localMachineInfo.AddressList.FirstOrDefault(a => a.ToString().StartsWith(ServerIP2.Substring(0, ServerIP2.IndexOf(".", ServerIP2.IndexOf(".")))));
            }
            // With no matching local address the system picks the interface, and port 0 lets it
            // pick the local port too.
            if (ip == null) ip = IPAddress.Any;
            IPEndPoint hostEP = new IPEndPoint(ip, 0);
            _hostClient = new TcpClient();
            // The client's socket is replaced by an IPv4 socket so it can be bound to hostEP
            // before connecting.
            _hostClient.Client = new Socket(AddressFamily.InterNetwork, SocketType.Stream,ProtocolType.Tcp);
            _hostClient.Client.Bind(hostEP);
            try
            {
                if (isMainServerIp)
                {
                    var result = _hostClient.BeginConnect(ServerIP, ServerPort, null, null);
                    // WaitOne returns false when ConnectionTimeout milliseconds pass first. The
                    // client is then closed, and the thrown exception reaches the catch below.
                    if (!result.AsyncWaitHandle.WaitOne(TimeSpan.FromMilliseconds(ConnectionTimeout), false))
                    {
                        _hostClient.Close();//connection timeout
                        throw new SOLRANEXSystemException(MwServerConstants.ServerConnectionError);
                    }
                    // EndConnect rethrows a connection error, such as a refused connection, into
                    // the same catch.
                    _hostClient.EndConnect(result);
                    _connectedHost = ServerIP;

                    rslt = RoutingResult.ConnectedToMasterHost;
                }
                else
                {
                    if (ServerIP2 != null && ServerPort2 != null && ServerPort2 > 0)
                    {
                        var result = _hostClient.BeginConnect(ServerIP2, ServerPort2.Value, null, null);
                        if (!result.AsyncWaitHandle.WaitOne(TimeSpan.FromMilliseconds(ConnectionTimeout), false))
                        {
                            _hostClient.Close();
                            throw new SOLRANEXSystemException(MwServerConstants.ServerConnectionError);
                        }

                        _hostClient.EndConnect(result);
                        _connectedHost = ServerIP2;
                        rslt = RoutingResult.ConnectedToMasterHost;
                    }
                    else
                    {
                        rslt = RoutingResult.NoConnectionAvailable;
                        return rslt;
                    }
                }
            }
            catch (Exception exception)
            {
                LogManager.LogException(exception, CommunicationLogId);
                Disconnect();
                // The backup call passes false, so this recursion goes at most one level deep.
                if (isMainServerIp)
                {
                    return ConnectToHost(false);
                }
                else
                {
                    rslt = RoutingResult.NoConnectionAvailable;
                    return rslt;
                }
            }

            return rslt;
        }

        /// <summary>
        /// Supplies the client certificate during the handshake.
        /// </summary>
        private X509Certificate2 Loadcert(object sender, string targetHost, X509CertificateCollection localCertificates, X509Certificate remoteCertificate, string[] acceptableIssuers)
        {
            return ClientCertificate();
        }

        /// <summary>
        /// The client certificate, loaded from the PFX bytes once for every connection.
        /// </summary>
        private X509Certificate2 ClientCertificate()
        {
            // The certificate is cached on this instance after the first load. Configure does not
            // clear the cache, so new SSLCertData takes effect only on a fresh instance.
            return _clientCertificate ?? (_clientCertificate = new X509Certificate2(this.SSLCertData, this.SSLCertPassword, X509KeyStorageFlags.MachineKeySet));
        }
        /// <summary>
        /// Returning false for any policy error, such as a name that does not match _connectedHost
        /// or an untrusted chain, makes AuthenticateAsClient throw AuthenticationException, which
        /// Connect catches.
        /// </summary>
        private static bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            // If the certificate is a valid, signed certificate, return true.
            if (sslPolicyErrors == SslPolicyErrors.None)
            {
                return true;
            }
            return false;
        }
        #endregion

        public override ExternalResponseBase SendMessage(ExternalRequestBase message, AdditionalConfigurations mpgsConfigurations)
        {
            throw new NotImplementedException();
        }

        public override ExternalResponseBase SendMessageOnConnected(ExternalRequestBase message)
        {
            throw new NotImplementedException();
        }

        public override ExternalUPGResponseBase SendMessage(ExternalUPGRequestBase Message)
        {
            throw new NotImplementedException();
        }
    }
}
