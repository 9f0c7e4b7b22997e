/*
 * Runs the host communicators against local hosts from StandIns: EBS and mVisa over TCP with
 * length-framed ISO 8583 messages, the FD SOAP gateway, and the PWMS and PayInterface clients.
 * Each test builds a raw request, sends it through a communicator and checks the parsed reply
 * fields. Several tests read the highest MessageLog Id before a call, then check that rows added
 * after it hold no card number. The mVisa tests share mVisaCommunicator.Instance and reset its
 * settings each time, and the refund tests rely on its static ManualResetEvents map keyed by field
 * 11.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Services.Protocols;
using System.Xml;
using Common.Constants;
using Common.Message.IntegrationMessages.FDSoap;
using Common.Message.IntegrationMessages.PayInterface;
using Common.Message.IntegrationMessages.PWMS;
using Newtonsoft.Json.Linq;
using SOLRANEX.DBHelper;
using SOLRANEX.HostsCommunicatorEngine;
using SOLRANEX.HostsCommunicatorEngine.IPGAPIWebReference;
using SOLRANEX.ISOEngine;
using SOLRANEX.Security;
using SOLRANEX.Stubs;
using SOLRANEX.Utilities;
using Xunit;

namespace SOLRANEX.Tests
{
    /// <summary>
    /// Joins the collection whose fixture starts the StandIns hosts once. xUnit runs tests of one
    /// collection one after another, which matters here because the mVisa tests reconfigure a
    /// shared singleton.
    /// </summary>
    [Collection("Hosts")]
    public class HostsCommunicatorTests
    {
        // 0200 with an odd-length PAN (field 2, LLVAR) and field 48 (LLLVAR, 5 bytes).
        private const string EbsRequest = "0035" + "6000030000" + "0200" + "7020000000818000" + "153782822463100050" + "000000" + "000000010000"
            + "000123" + "5445524D30303031" + "0005" + "48454C4C4F" + "0818";

        /// <summary>
        /// A concrete request type with no members of its own, so only the base-class fields
        /// (ClientId, TxnDateTime, hmac) take part in the PayInterface tests.
        /// </summary>
        private class PayInterfaceRequest : PayInterfaceIntegrationRequestBase { }

        /// <summary>
        /// Builds a new EBSCommunicator on loopback for each call, so a test can aim it at any
        /// port, including one where nothing listens.
        /// </summary>
        private static EBSCommunicator Ebs(int port)
        {
            return new EBSCommunicator { ServerIP = "127.0.0.1", ServerPort = port, ConnectionTimeout = 5000, ReadTimeout = 5000, WriteTimeout = 5000 };
        }

        [Fact]
        public void EbsRequestComesBackAsParsedResponseWithRectifiedVariableFields()
        {
            // The buffer opens with the two-byte frame length 0x0035 = 53: header 5, type 2,
            // bitmap 8, field 2 9, field 3 3, field 4 6, field 11 3, field 41 8, field 48 2+5,
            // field 49 2.
            var reply = (IsoMessage)Ebs(StandIns.EbsPort).SendMessage(new IsoMessageReq { MessageBuffer = HexConverter.StringToByteArray(EbsRequest) });

            Assert.Equal("0210", reply.TypeStr);
            // Field values come back as hex strings, so a two-byte response code reads as four hex
            // characters.
            Assert.Equal("3030", reply.GetField(39));
            // The odd LLVAR length 15 is read as 16 hex characters, the LLLVAR 5 bytes as 10.
            Assert.Equal("3782822463100050", reply.GetField(2));
            Assert.Equal("48454C4C4F", reply.GetField(48));
            // Field 49 returns the same two bytes that the request carried.
            Assert.Equal("0818", reply.GetField(49));
        }

        [Fact]
        public void EbsReadsALongReplyWholeWithItsTrailingZeroBytesAndLogsNoCardData()
        {
            // Field 48 of 600 bytes, the last two zero: the reply is longer than a read of 512 bytes.
            string field48 = string.Concat(Enumerable.Repeat("41", 598)) + "0000";
            // Same layout as EbsRequest, but field 41 and field 49 are dropped from the bitmap,
            // and field 48 has the three-digit length 0600 followed by 1200 hex characters.
            string message = "6000030000" + "0200" + "7020000000010000" + "153782822463100050" + "000000" + "000000010000" + "000123" + "0600" + field48;
            // COALESCE gives 0 on an empty table, so on a fresh database every row written by the
            // call counts as new.
            long lastLog = Db.Scalar<long>("SELECT COALESCE(MAX(\"Id\"), 0) FROM \"MessageLog\"");

            // The prefix is the message byte count in four hex digits: 5+2+8+9+3+6+3+2+600 = 638 =
            // "027E", so the frame is 640 bytes.
            var reply = (IsoMessage)Ebs(StandIns.EbsPort).SendMessage(new IsoMessageReq { MessageBuffer = HexConverter.StringToByteArray((message.Length / 2).ToString("X4") + message) });

            Assert.Equal(field48, reply.GetField(48));
            // Dashes are removed first, so a hex dump written with separators still matches the
            // 15-digit card number.
            Assert.DoesNotContain(Db.Query<string>("SELECT \"Message\" FROM \"MessageLog\" WHERE \"Id\" > @lastLog", new { lastLog }), m => m.Replace("-", "").Contains("378282246310005"));
        }

        [Fact]
        public void EbsUsesTheBackupHostWhenTheMainOneRefuses()
        {
            // The main host is a port the test expects to refuse the connection, so the reply can
            // only come from the backup set on the next two lines.
            var ebs = Ebs(9199);
            ebs.ServerIP2 = "127.0.0.1";
            ebs.ServerPort2 = StandIns.EbsPort;

            var reply = (IsoMessage)ebs.SendMessage(new IsoMessageReq { MessageBuffer = HexConverter.StringToByteArray(EbsRequest) });

            Assert.Equal("0210", reply.TypeStr);
        }

        /// <summary>
        /// Returns the shared singleton after overwriting its address, port and timeouts, which
        /// undoes any port left by a test that pointed it elsewhere.
        /// </summary>
        private static mVisaCommunicator MVisa()
        {
            var mVisa = mVisaCommunicator.Instance;
            mVisa.ServerIP = "127.0.0.1";
            mVisa.ServerPort = StandIns.MVisaPort;
            mVisa.ConnectionTimeout = mVisa.ReadTimeout = mVisa.WriteTimeout = 5000;
            return mVisa;
        }

        /// <summary>
        /// 0200 requests for the card numbers, with field 11 the system trace audit number, each framed by its length.
        /// </summary>
        private static IsoMessageReq MVisaRequests(string stan, params string[] pans)
        {
            // Each request is 4+16+2+16+6+12+6+8+3 = 73 ASCII bytes, framed as {0, 73}. Because
            // the length sits in one byte, a request must stay under 256 bytes. Several cards give
            // frames placed back to back in one buffer.
            return new IsoMessageReq
            {
                MessageBuffer = pans.Select(pan => Encoding.ASCII.GetBytes("02007020000000808000" + "16" + pan + "000000" + "000000005000" + stan + "TERM0001" + "818"))
                    .SelectMany(m => new[] { (byte)0, (byte)m.Length }.Concat(m)).ToArray()
            };
        }

        [Fact]
        public void MVisaParsesEveryFramedReplyOfOneRead()
        {
            // Both frames go out in one buffer, so the replies have to be split out of the reads
            // that follow.
            var replies = MVisa().SendMessage(MVisaRequests("000001", "4111111111111111", "4111111111111112"));

            // Replies are expected in request order. The host approves the card ending in 1 with
            // "00" and answers "14" for the card ending in 2.
            Assert.Equal(new[] { "00", "14" }, replies.Select(r => r.GetField(39)));
            Assert.All(replies, r => Assert.Equal("0210", r.TypeStr));
        }

        [Fact]
        public void MVisaReadsAReplySplitOverTwoWritesAndLogsNoCardData()
        {
            // Port 0 lets the OS choose a free port. The test reads it back from LocalEndpoint and
            // passes it to the communicator.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Task.Run(() =>
            {
                using (var client = listener.AcceptTcpClient())
                {
                    var stream = client.GetStream();
                    var request = new byte[999];
                    int read = stream.Read(request, 0, request.Length);
                    // Skips the two-byte frame header. This assumes the whole request arrives in a
                    // single Read.
                    var reply = Encoding.ASCII.GetBytes(MVisaHost.Answer(Encoding.ASCII.GetString(request, 2, read - 2)));
                    var framed = new[] { (byte)0, (byte)reply.Length }.Concat(reply).ToArray();
                    // Sends only the 2-byte header and 8 message bytes, then pauses 300 ms. The
                    // communicator's first read therefore sees a partial reply and must wait for
                    // the rest.
                    stream.Write(framed, 0, 10);
                    Thread.Sleep(300);
                    stream.Write(framed, 10, framed.Length - 10);
                }
            });
            var mVisa = MVisa();
            mVisa.ServerPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            // Drops any connection the singleton still holds to the StandIns port, so the send
            // connects to this listener.
            mVisa.Disconnect();
            long lastLog = Db.Scalar<long>("SELECT COALESCE(MAX(\"Id\"), 0) FROM \"MessageLog\"");
            try
            {
                Assert.Equal("00", mVisa.SendMessage(MVisaRequests("000009", "4111111111111111")).Single().GetField(39));
                Assert.DoesNotContain(Db.Query<string>("SELECT \"Message\" FROM \"MessageLog\" WHERE \"Id\" > @lastLog", new { lastLog }), m => m.Contains("4111111111111111"));
            }
            finally
            {
                // Disconnecting here keeps the next mVisa test from reusing a socket to the
                // stopped listener.
                mVisa.Disconnect();
                listener.Stop();
            }
        }

        [Fact]
        public void MVisaRefundGetsItsReplyFromTheReader()
        {
            // The second argument is the field 11 value whose reply the call waits for. The reply
            // must come back with that same field 11.
            var reply = MVisa().SendMessageOnRefund(MVisaRequests("100001", "4111111111111111"), "100001");

            Assert.Equal("0210", reply.TypeStr);
            Assert.Equal("100001", reply.GetField(11));
            Assert.Equal("00", reply.GetField(39));
        }

        [Fact]
        public async Task MVisaRefundsInFlightAtOnceEachGetTheReplyWithTheirFieldEleven()
        {
            // The first refund sends nothing of its own; the second sends both requests, the first's last, so
            // both wait when the host's one write with both replies comes in.
            var first = Task.Run(() => MVisa().SendMessageOnRefund(new IsoMessageReq { MessageBuffer = new byte[0] }, "200001"));
            // Waits until the first call has registered its event under "200001". Only then can
            // the combined buffer go out while both calls are waiting.
            SpinWait.SpinUntil(() => mVisaCommunicator.ManualResetEvents.ContainsKey("200001"));
            var both = MVisaRequests("200002", "4111111111111111").MessageBuffer.Concat(MVisaRequests("200001", "4111111111111112").MessageBuffer).ToArray();
            var second = MVisa().SendMessageOnRefund(new IsoMessageReq { MessageBuffer = both }, "200002");

            var firstReply = await first;

            // The first call gets the reply for its own STAN even though another call sent the
            // request. Its card ends in 2, so the answer is "14".
            Assert.Equal(new[] { "200001", "14" }, new[] { firstReply.GetField(11), firstReply.GetField(39) });
            Assert.Equal(new[] { "200002", "00" }, new[] { second.GetField(11), second.GetField(39) });
        }

        [Fact]
        public void FDSoapReturnsTheApprovedOrderAndTheDeclinedOneFromTheFaultDetail()
        {
            // ServerIP takes a full base URL here, not just an address.
            var gateway = new FDSoapCommuincator { ServerIP = "http://127.0.0.1:" + StandIns.SoapGatewayPort + "/", ConnectionTimeout = 5000 };

            var approved = (OrderRequestRes)gateway.SendMessage(new OrderRequestReq { Request = new IPGApiOrderRequest { OrderId = "A1", ChargeTotal = 10, CardNumber = "4111111111111111" } });
            var declined = (OrderRequestRes)gateway.SendMessage(new OrderRequestReq { Request = new IPGApiOrderRequest { OrderId = "D1", ChargeTotal = 10, CardNumber = "4111111111111112" } });

            Assert.Equal("00", approved.Response.ProcessorResponseCode);
            // Only a declined order carries fault XML, so ResponseXML stays null when the order is
            // approved.
            Assert.Null(approved.ResponseXML);
            Assert.Equal("D1", declined.Response.OrderId);
            Assert.Equal("05", declined.Response.ProcessorResponseCode);
            Assert.True(declined.Response.IpgTransactionId > 0);
            // The declined order's values come from the SOAP fault detail, whose raw XML is kept
            // in ResponseXML.
            Assert.Contains("N:05", declined.ResponseXML);
        }

        [Fact]
        public void FaultDetailWithoutPrefixedElementsGivesNoResponse()
        {
            var detail = new XmlDocument();
            detail.LoadXml("<detail><IPGApiOrderResponse><OrderId>X</OrderId></IPGApiOrderResponse></detail>");

            // The detail elements have no namespace prefix, and the method then returns null
            // rather than a partly filled response.
            var response = new FDSoapCommuincator().FillIPGApiOrderResponseFromSoapException(new SoapException("fault", SoapException.ClientFaultCode, "", detail.DocumentElement));

            Assert.Null(response);
        }

        [Fact]
        public void PwmsReplyIsDeserializedAndANon200AnswerGivesDefaultAndALogLine()
        {
            var qr = PWMSCommunicator.Instance.SendRequest<PWMSGenerateQRRes>(new PWMSGenerateQRReq { Amount = 12.5m, MerchantId = "700100", TerminalId = "T7" }, PWMSCommunicatorActions.GenerateQR, CUBELang.en);
            // Taken after the successful call, so the log check at the end only sees rows from the
            // refused request.
            long lastLog = Db.Scalar<long>("SELECT COALESCE(MAX(\"Id\"), 0) FROM \"MessageLog\"");
            // This request lacks Amount and TerminalId, and the host answers with a non-200
            // status.
            var refused = PWMSCommunicator.Instance.SendRequest<PWMSGenerateQRRes>(new PWMSGenerateQRReq { MerchantId = "700100" }, PWMSCommunicatorActions.GenerateQR, CUBELang.en);

            Assert.StartsWith("000201", qr.ISOQR);
            Assert.Contains("700100", qr.ISOQR);
            Assert.True(qr.TxnId > 0);
            // A non-200 answer makes SendRequest return default(T), which is null for this class.
            Assert.Null(refused);
            Assert.StartsWith("PWMS Response:", Db.Scalar<string>("SELECT \"Message\" FROM \"MessageLog\" WHERE \"Id\" > @lastLog ORDER BY \"Id\" DESC LIMIT 1", new { lastLog }));
        }

        [Fact]
        public void PayInterfaceAddsTheHmacAndANon200AnswerThrows()
        {
            var request = new PayInterfaceRequest();
            // The request object is filled in place by the call, which is why ClientId and
            // TxnDateTime can be checked on it afterwards.
            var reply = PayInterfaceCommunicator.Instance.SendRequest<JObject>(request, PayInterfaceCommunicatorServices.Inquiry, CUBELang.en);
            // A request sent with hmac "00" gets a non-200 answer, which surfaces as a plain
            // Exception carrying the server-error message.
            var error = Assert.Throws<Exception>(() => PayInterfaceCommunicator.Instance.SendRequest<JObject>(new PayInterfaceRequest { hmac = "00" }, PayInterfaceCommunicatorServices.Inquiry, CUBELang.en));

            Assert.Equal("Success", (string)reply["Status"]);
            Assert.Equal(PayInterfaceCommunicatorConstants.CUBEPayInterfaceClientId, request.ClientId);
            // TxnDateTime is expected to be 12 characters long.
            Assert.Equal(12, request.TxnDateTime.Length);
            Assert.Equal(PayInterfaceCommunicatorErrorsConstants.PayInterfaceServerError, error.Message);
        }

        [Fact]
        public void SecureHashCoversTheSortedKeyValuePairs()
        {
            // Keys are sorted and joined as key=value with "&". The "&" inside the value "2&" does
            // not survive, so {b:"2&", a:"1"} hashes the same as "a=1&b=2".
            var hash = PayInterfaceCommunicator.Instance.GenerateRequestSecureHash(new Dictionary<string, string> { { "b", "2&" }, { "a", "1" } }, "key");

            Assert.Equal(SecureHash.GenerateSecureHash("a=1&b=2", "key"), hash);
        }
    }
}
