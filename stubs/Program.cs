// Stand-ins for the outside payment hosts, each on its own 127.0.0.1 port (see README):
// an ISO 8583 switch (EBS), an mVisa host, the SOAP card gateway, a PWMS service, a
// PayInterface service, the MoMo API (with its SMS API), a bank's notification host and the
// push service.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SOLRANEX.Stubs
{
    public static class StandIns
    {
        public const int EbsPort = 9101, MVisaPort = 9102, SoapGatewayPort = 9103, PwmsPort = 9104, PayInterfacePort = 9105, MoMoPort = 9106, BankNotificationPort = 9107, PushPort = 9108;

        private static readonly List<object> Started = new List<object>();

        /// <summary>
        /// Starts every stand-in on its port, once per process.
        /// </summary>
        public static void StartAll()
        {
            lock (Started)
            {
                if (Started.Count > 0) return;
                Started.Add(ServeTcp(EbsPort, EbsSwitch.Serve));
                Started.Add(ServeTcp(MVisaPort, MVisaHost.Serve));
                Started.Add(ServeHttp(SoapGatewayPort, SoapGateway.Answer));
                Started.Add(ServeHttp(PwmsPort, PwmsService.Answer));
                Started.Add(ServeHttp(PayInterfacePort, PayInterfaceService.Answer));
                Started.Add(ServeHttp(MoMoPort, MoMoApi.Answer));
                Started.Add(ServeHttp(BankNotificationPort, BankNotificationHost.Answer));
                Started.Add(ServeHttp(PushPort, PushService.Answer));
            }
        }

        public static void Main()
        {
            StartAll();
            Console.WriteLine("stand-ins listening on 127.0.0.1 ports {0}-{1}", EbsPort, PushPort);
            Thread.Sleep(Timeout.Infinite);
        }

        private static TcpListener ServeTcp(int port, Action<Stream> serve)
        {
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Background(() =>
            {
                while (true)
                {
                    var client = listener.AcceptTcpClient();
                    Background(() => { using (client) serve(client.GetStream()); });
                }
            });
            return listener;
        }

        /// <summary>
        /// answer gets the request and its body and returns the status and the body to send.
        /// </summary>
        private static HttpListener ServeHttp(int port, Func<HttpListenerRequest, string, (int status, string contentType, string body)> answer)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
            listener.Start();
            Background(() =>
            {
                while (true)
                {
                    var context = listener.GetContext();
                    Background(() =>
                    {
                        string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                        var (status, contentType, text) = answer(context.Request, body);
                        var bytes = Encoding.UTF8.GetBytes(text);
                        context.Response.StatusCode = status;
                        context.Response.ContentType = contentType;
                        context.Response.ContentLength64 = bytes.Length;
                        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                        context.Response.Close();
                    });
                }
            });
            return listener;
        }

        private static void Background(Action action)
        {
            new Thread(() => { try { action(); } catch (Exception ex) { Console.Error.WriteLine(ex.Message); } }) { IsBackground = true }.Start();
        }

        private static int _approvals;

        /// <summary>
        /// An ISO 8583 switch's answer to a card number: "14" when it fails the Luhn check, else
        /// "00" with the next approval code (no card number is approved too).
        /// </summary>
        public static (string responseCode, string approvalCode) Authorize(string pan)
        {
            if (pan != null && !IsLuhnValid(pan))
                return ("14", null);
            return ("00", Interlocked.Increment(ref _approvals).ToString("D6"));
        }

        /// <summary>
        /// The Luhn check digit test the card hosts use to tell a valid card number.
        /// </summary>
        public static bool IsLuhnValid(string digits)
        {
            if (string.IsNullOrEmpty(digits)) return false;
            int sum = 0;
            for (int i = 0; i < digits.Length; i++)
            {
                int d = digits[digits.Length - 1 - i] - '0';
                if (d < 0 || d > 9) return false;
                if (i % 2 == 1) d = d * 2 > 9 ? d * 2 - 9 : d * 2;
                sum += d;
            }
            return sum % 10 == 0;
        }
    }
}
