// The library example: runs one job on the input given on its command line and prints the
// result as JSON.
//   ebs <host:port> <request hex>                         EBSCommunicator.SendMessage
//   mvisa <host:port> <request> [<request> ...]           mVisaCommunicator.SendMessage; each ASCII
//                                                         request gets its 2-byte length, all go in one write
//   mvisa-refund <host:port> <request>                    mVisaCommunicator.SendMessageOnRefund, framed as above
//                                                         and named by the request's field 11
//   fdsoap <service url> <order id> <amount> <card>      FDSoapCommuincator.SendMessage
//   pwms <GenerateQR request json>                        PWMSCommunicator.SendRequest
//   payinterface <service> [<hmac>]                       PayInterfaceCommunicator.SendRequest
//   mpgs-request <ExecuteTransactionReq json> [<adapter json>]
//                                                         MPGSMessagesAdapter.ConvertToExternalRequest; the
//                                                         adapter json sets its flags, MerchantChannel, TransactionTerminal
//   mpgs-response <MPGSRes json>                          MPGSMessagesAdapter.ConvertFromExternalResponse
//   op <operation class> <request json> [<userId>]        runs an operation of Framework.Core or TransactionManagement
//                                                         (a generic one closed over its request and response
//                                                         types), for the user's profile when given
//   r2p <merchantRefId> <terminalNodeId> <transactionId> <balance> <debt>
//                                                         MomoPayR2PMerchantToOVA.R2PMerchantToOVA with the
//                                                         merchant's transfers not settled
//   callbacks                                             runs the MoMo callback manager on the pending requests
//   sms <bankId> <mobile> <message> [<BankNotificationModel json>]
//                                                         BankNotificationSMSManager.SendSms
// op, r2p and callbacks run a Hangfire server and wait for the jobs they enqueue.
using System;
using System.Linq;
using System.Text;
using Common.Constants;
using Common.Message.BankNotificationManagement;
using Common.Message.CubeMessages;
using Framework.Core.SMS;
using Framework.Core;
using Framework.Core.BackgroundJobs;
using Hangfire;
using SOLRANEX.DBHelper;
using Common.Message.IntegrationMessages.MPGS;
using Common.Message.IntegrationMessages.FDSoap;
using Common.Message.IntegrationMessages.PayInterface;
using Common.Message.IntegrationMessages.PWMS;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SOLRANEX.Adapters;
using SOLRANEX.HostsCommunicatorEngine;
using SOLRANEX.HostsCommunicatorEngine.IPGAPIWebReference;
using SOLRANEX.ISOEngine;
using SOLRANEX.TransactionManagement;
using SOLRANEX.Utilities;

namespace SOLRANEX.Example
{
    public static class Program
    {
        /// <summary>
        /// Gives the payinterface verb a concrete request type to create. It adds nothing, so only
        /// the hmac set there is filled.
        /// </summary>
        private class PayInterfaceRequest : PayInterfaceIntegrationRequestBase { }

        public static void Main(string[] args)
        {
            try
            {
                // Null properties are left out of the printed JSON, and a successful run exits
                // with code 0.
                Console.WriteLine(JsonConvert.SerializeObject(Run(args), Formatting.Indented, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }));
                Environment.Exit(0);
            }
            catch (Exception ex)
            {
                // Only the exception's type name and message are printed, then the exit code is 1.
                // For example, running with no arguments fails at args[0] and prints
                // "IndexOutOfRangeException: ...".
                Console.Error.WriteLine(ex.GetType().Name + ": " + ex.Message);
                Environment.Exit(1);
            }
        }

        private static object Run(string[] args)
        {
            switch (args[0])
            {
                case "ebs":
                    var ebs = new EBSCommunicator();
                    SetAddress(args[1], (ip, port) => { ebs.ServerIP = ip; ebs.ServerPort = port; });
                    // The chained assignment sets all three timeouts to the same 10000.
                    ebs.ConnectionTimeout = ebs.ReadTimeout = ebs.WriteTimeout = 10000;
                    return ebs.SendMessage(new IsoMessageReq { MessageBuffer = HexConverter.StringToByteArray(args[2]) });
                case "mvisa":
                case "mvisa-refund":
                    var mVisa = mVisaCommunicator.Instance;
                    SetAddress(args[1], (ip, port) => { mVisa.ServerIP = ip; mVisa.ServerPort = port; });
                    mVisa.ConnectionTimeout = mVisa.ReadTimeout = mVisa.WriteTimeout = 10000;
                    // Example: the requests "AB" and "C" become 00 02 41 42 00 01 43, high length
                    // byte first. A request longer than 65535 bytes keeps only the low 16 bits of
                    // its length, so 65536 frames as 00 00. With no requests, the buffer is empty.
                    var buffer = args.Skip(2).Select(Encoding.ASCII.GetBytes).SelectMany(m => new[] { (byte)(m.Length >> 8), (byte)m.Length }.Concat(m)).ToArray();
                    // Field 11 is parsed from args[2], the first request unframed. Any further
                    // requests are still sent but do not name the refund.
                    if (args[0] == "mvisa-refund")
                        return mVisa.SendMessageOnRefund(new IsoMessageReq { MessageBuffer = buffer }, MessageFactory.Instance.ParseMessage(Encoding.ASCII.GetBytes(args[2]), MessageFormat.MWIso, false).GetField(11));
                    return mVisa.SendMessage(new IsoMessageReq { MessageBuffer = buffer });
                case "fdsoap":
                    // The whole service URL goes into ServerIP; SetAddress is not used here.
                    var gateway = new FDSoapCommuincator { ServerIP = args[1], ConnectionTimeout = 10000 };
                    // decimal.Parse uses the current culture, so "12.50" fails or misreads under a
                    // culture with a comma decimal separator.
                    return gateway.SendMessage(new OrderRequestReq { Request = new IPGApiOrderRequest { OrderId = args[2], ChargeTotal = decimal.Parse(args[3]), CardNumber = args[4] } });
                case "pwms":
                    return PWMSCommunicator.Instance.SendRequest<PWMSGenerateQRRes>(JsonConvert.DeserializeObject<PWMSGenerateQRReq>(args[1]), PWMSCommunicatorActions.GenerateQR, CUBELang.en);
                case "payinterface":
                    // Enum.Parse is case-sensitive here, and an unknown name throws
                    // ArgumentException.
                    var service = (PayInterfaceCommunicatorServices)Enum.Parse(typeof(PayInterfaceCommunicatorServices), args[1]);
                    // ElementAtOrDefault gives null when no hmac argument is present.
                    return PayInterfaceCommunicator.Instance.SendRequest<JObject>(new PayInterfaceRequest { hmac = args.ElementAtOrDefault(2) }, service, CUBELang.en);
                case "mpgs-request":
                    var adapter = new MPGSMessagesAdapter();
                    // PopulateObject sets only the adapter properties present in the JSON and
                    // leaves the rest at their defaults.
                    if (args.Length > 2) JsonConvert.PopulateObject(args[2], adapter);
                    return adapter.ConvertToExternalRequest(JsonConvert.DeserializeObject<ExecuteTransactionReq>(args[1]), MessageFormat.MPGS);
                case "mpgs-response":
                    var response = new ExecuteTransactionRes();
                    // The adapter fills the response in place, which is why it is created first
                    // and then returned.
                    new MPGSMessagesAdapter().ConvertFromExternalResponse(JsonConvert.DeserializeObject<MPGSRes>(args[1]), response);
                    return response;
                case "op":
                    // The job server is started before the operation runs so that jobs it enqueues
                    // can be processed while WaitForJobs polls.
                    FrameworkStartup.StartJobServer();
                    return WaitForJobs(RunOperation(args[1], args[2], args.ElementAtOrDefault(3)));
                case "r2p":
                    FrameworkStartup.StartJobServer();
                    long merchantRefId = long.Parse(args[1]);
                    // merchantRefId is parsed once and used both as the first argument and for the
                    // lookup of not-settled transfers. The third argument is always null.
                    new MomoPayR2PMerchantToOVA().R2PMerchantToOVA(merchantRefId, int.Parse(args[2]), null, long.Parse(args[3]), long.Parse(args[4]), long.Parse(args[5]),
                        MomoPayTransferAfterDeliveryStatusDbHelper.GetMerchantInitialNotSettleTransactions(merchantRefId));
                    // The printed result is the pending-request collection as it stands after the
                    // wait.
                    return WaitForJobs(MoMoPayCallBackManager.PendingRequests);
                case "callbacks":
                    FrameworkStartup.Start();
                    // Only properties of the stored values change, never the collection itself, so
                    // iterating Values while assigning RunTime is allowed.
                    foreach (var pending in MoMoPayCallBackManager.PendingRequests.Values)
                        pending.RunTime = DateTime.Now;
                    MoMoPayCallBackManager.RunDueRequests();
                    return WaitForJobs(MoMoPayCallBackManager.PendingRequests);
                case "sms":
                    // Without a fourth argument, a default BankNotificationModel is passed.
                    var model = args.Length > 4 ? JsonConvert.DeserializeObject<BankNotificationModel>(args[4]) : new BankNotificationModel();
                    return new BankNotificationSMSManager().SendSms(args[2], args[3], args[3], 0, long.Parse(args[1]), model);
                default:
                    throw new ArgumentException("unknown verb " + args[0]);
            }
        }

        private static object RunOperation(string name, string requestJson, string userId)
        {
            // Matches an exact name or a two-parameter generic definition through the "`2" suffix.
            // Ordering by IsGenericTypeDefinition (false first) makes a non-generic class win a
            // tie. With no match, First throws InvalidOperationException. Example:
            // "SaveBulkDispute" matches SaveBulkDispute`2.
            var type = typeof(FrameworkStartup).Assembly.GetTypes().Concat(typeof(ManualSettlement).Assembly.GetTypes())
                .Where(t => t.Name == name || t.Name == name + "`2").OrderBy(t => t.IsGenericTypeDefinition).First();
            if (type.IsGenericTypeDefinition)
                type = type.MakeGenericType(type.GetGenericArguments().Select(a => a.GetGenericParameterConstraints().First(c => c.IsClass)).ToArray());
            // GetMethod by name alone throws AmbiguousMatchException if ExecuteOperation is
            // overloaded.
            var execute = type.GetMethod("ExecuteOperation");
            var operation = Activator.CreateInstance(type);
            if (userId != null)
                type.GetProperty("profile").SetValue(operation, UserProfileDBHelper.GetUserProfile(long.Parse(userId), false));
            try
            {
                // The JSON is deserialized into ExecuteOperation's own parameter type, for example
                // SaveBulkDisputeReq for the closed SaveBulkDispute.
                return execute.Invoke(operation, new[] { JsonConvert.DeserializeObject(requestJson, execute.GetParameters()[0].ParameterType) });
            }
            catch (System.Reflection.TargetInvocationException ex)
            {
                // Reflection wraps the operation's exception, so the inner one is rethrown for
                // Main to print under its own type name.
                throw ex.InnerException;
            }
        }

        private static object WaitForJobs(object result)
        {
            var monitoring = JobStorage.Current.GetMonitoringApi();
            // Polls every 500 ms for at most 60 rounds (30 s). The i < 4 clause keeps the first
            // four rounds (2 s) whatever the counts say. After that, the loop stops once the
            // "default" queue's enqueued count plus the processing count reaches 0. The result is
            // returned even if jobs remain.
            for (int i = 0; i < 60 && (i < 4 || monitoring.EnqueuedCount("default") + monitoring.ProcessingCount() > 0); i++)
                System.Threading.Thread.Sleep(500);
            return result;
        }

        private static void SetAddress(string address, Action<string, int> set)
        {
            // Splits on every colon and takes the first two parts, so a missing port throws
            // IndexOutOfRangeException and an IPv6 address is cut at its first colon.
            var parts = address.Split(':');
            set(parts[0], int.Parse(parts[1]));
        }
    }
}
