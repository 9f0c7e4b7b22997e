/*
 * Hosts the IPayLink WCF service as a thin dispatch layer: apart from MoMoPayCallBackURL and
 * Payment3DSResult, every public method hands its request to the inherited
 * ExecuteOperation<THandler, TReq, TRes> and returns whatever comes back unchanged. The first type
 * argument picks the handler class that does the real work, and the other two fix the request and
 * response message types. The class declares no fields, so nothing in it carries data from one
 * call to the next or orders one operation after another. Multi-step flows such as sending then
 * checking an OTP, initiating then cancelling an order, or authorizing then capturing are chained
 * only by the client and the handlers.
 */
using Common.Constants;
using Common.Message;
using Common.Message.CubeMessages;
using Common.Message.CubeMessages.PayLink;
using Common.Message.FinancialTransactions;
using Common.Message.FinancialTransactions.Merchant;
using Common.Message.FinancialTransactions.Operation;
using Common.Message.MoMoPayManagement;
using Common.Message.MTNRefund;
using Common.Message.PaylinkExchangeRateMessages;
using Framework.Core;
using Framework.PayLinkManagement;
using Framework.PayLinkManagement.FinancialTransactions.Local;
using Framework.PayLinkManagement.Providors.MTN;
using Framework.PayLinkManagement.Providors.MTN.ApiModels;
using Framework.Yalla5;
using SOLRANEX.PayLinkManagement;
using SOLRANEX.PayLinkManagement.ApplePay;
using SOLRANEX.PayLinkManagement.Cube.BuildLbAnonymousDataService;
using SOLRANEX.PayLinkManagement.Institution;
using SOLRANEX.PayLinkManagement.MomoPay.MomppayNonSecure;
using SOLRANEX.PayLinkManagement.Pwms;
using SOLRANEX.Services.Interfaces.PayLink;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.Web;
using SOLRANEX.YallaBillManagement;

namespace SOLRANEX.Services.PayLink
{
    /// <summary>
    /// IncludeExceptionDetailInFaults = false keeps WCF from putting exception details into the
    /// faults it sends to clients, so callers see only a generic fault when an exception escapes.
    /// RequirementsMode.Required makes WCF refuse to host the service unless ASP.NET compatibility
    /// mode is switched on in the host configuration. That mode is also what makes
    /// HttpContext.Current available to code running inside these calls.
    /// </summary>
    [ServiceBehavior(IncludeExceptionDetailInFaults = false), AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Required)]
    public class PayLinkService : SOLRANEXServiceBase, IPayLink
    {
        /// <summary>
        /// Card authorization here goes to the ExecuteTransaction handler with
        /// ExecuteTransactionReq/Res, not to PayByCardService, so it is a different path from the
        /// Authorize operation further down.
        /// </summary>
        public ExecuteTransactionRes ExecuteCardAuthorization(ExecuteTransactionReq request)
        {
            // The handler type argument is the only thing that ties this operation to its logic;
            // the request goes in as received and the result of ExecuteOperation comes back as is,
            // with no validation or mapping added in this method.
            ExecuteTransactionRes res = ExecuteOperation<ExecuteTransaction, ExecuteTransactionReq, ExecuteTransactionRes>(request);
            return res;
        }
        /// <summary>
        /// PayByCard and Authorize below are wired to the same PayByCardService with the same
        /// PayByCardReq and PayByCardRes, so at this layer the two are interchangeable; changing
        /// the handler here does not change Authorize.
        /// </summary>
        public PayByCardRes PayByCard(PayByCardReq request)
        {
            PayByCardRes res = ExecuteOperation<PayByCardService, PayByCardReq, PayByCardRes>(request);
            return res;
        }

        /// <summary>
        /// Cash payments use their own handler and message types, separate from the card path
        /// above, so edits to PayByCardService do not affect this operation.
        /// </summary>
        public PayByCashRes PayByCash(PayByCashReq request)
        {
            PayByCashRes res = ExecuteOperation<PayByCashService, PayByCashReq, PayByCashRes>(request);
            return res;
        }

        /// <summary>
        /// Same handler and message types as PayByCard; whatever sets an authorization apart from a
        /// payment is not decided in this method, and callers get a PayByCardRes back either way.
        /// </summary>
        public PayByCardRes Authorize(PayByCardReq request)
        {
            PayByCardRes res = ExecuteOperation<PayByCardService, PayByCardReq, PayByCardRes>(request);
            return res;
        }

        /// <summary>
        /// GetMerchantDetails in the Tokenization region uses a different handler (MerchantDetails)
        /// and different message types, so the two merchant-detail operations are not substitutes
        /// for each other.
        /// </summary>
        public FetchMerchantDetailsRes FetchMerchantDetails(FetchMerchantDetailsReq request)
        {
            FetchMerchantDetailsRes res = ExecuteOperation<FetchMerchantDetailsService, FetchMerchantDetailsReq, FetchMerchantDetailsRes>(request);
            return res;
        }

        /// <summary>
        /// GenerateQR, GenerateQRWhatsApp, GetStaticQR and MTNQrGenerator each reach a separate
        /// handler with separate message types, so a change to one QR path does not carry over to
        /// the others.
        /// </summary>
        public GenerateQRRes GenerateQR(GenerateQRReq request)
        {
            GenerateQRRes res = ExecuteOperation<GenerateQRService, GenerateQRReq, GenerateQRRes>(request);
            return res;
        }
        /// <summary>
        /// The handler type is GenerateQRWhatsApp, with no Service suffix; it is a distinct class
        /// from GenerateQRService.
        /// </summary>
        public GenerateQRWhatsAppRes GenerateQRWhatsApp(GenerateQRWhatsAppReq request)
        {
            GenerateQRWhatsAppRes res = ExecuteOperation<GenerateQRWhatsApp, GenerateQRWhatsAppReq, GenerateQRWhatsAppRes>(request);
            return res;
        }
        public CheckPaymentMethodRes CheckPaymentMethod(CheckPaymentMethodReq request)
        {
            CheckPaymentMethodRes res = ExecuteOperation<CheckPaymentMethodService, CheckPaymentMethodReq, CheckPaymentMethodRes>(request);
            return res;
        }

        /// <summary>
        /// CheckTxnStatus and CheckBenefitTxnStatus below use different handlers and message types;
        /// nothing here picks one for the caller, so the client has to call the one that matches
        /// its transaction.
        /// </summary>
        public CheckTxnStatusRes CheckTxnStatus(CheckTxnStatusReq request)
        {
            CheckTxnStatusRes res = ExecuteOperation<CheckTxnStatusService, CheckTxnStatusReq, CheckTxnStatusRes>(request);
            return res;
        }

        /// <summary>
        /// Has its own handler and does not pass through CheckTxnStatusService, so changes to the
        /// general status check leave this one untouched.
        /// </summary>
        public CheckBenefitTxnStatusRes CheckBenefitTxnStatus(CheckBenefitTxnStatusReq request)
        {
            CheckBenefitTxnStatusRes res = ExecuteOperation<CheckBenefitTxnStatusService, CheckBenefitTxnStatusReq, CheckBenefitTxnStatusRes>(request);
            return res;
        }
        /// <summary>
        /// Fetch Order details
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public OrderDetailsInqRes FetchOrderDetails(OrderDetailsInqReq request)
        {
            // FetchOrderDetails and GetYallaOrderDetails accept and return the same
            // OrderDetailsInqReq and OrderDetailsInqRes, so one request object can be sent to
            // either, but the answers come from different handlers.
            OrderDetailsInqRes res = ExecuteOperation<FetchOrderDetailsService, OrderDetailsInqReq, OrderDetailsInqRes>(request);

            return res;
        }

        /// <summary>
        /// Shares its message types with FetchOrderDetails; only the handler,
        /// GetYallaOrderDetailsService, is different.
        /// </summary>
        public OrderDetailsInqRes GetYallaOrderDetails(OrderDetailsInqReq request)
        {
            OrderDetailsInqRes res = ExecuteOperation<GetYallaOrderDetailsService, OrderDetailsInqReq, OrderDetailsInqRes>(request);
            return res;
        }
        /// <summary>
        /// This operation aims to request a payment to a mobile phone number.
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public RequestToPayRes RequestToPay(RequestToPayReq request)
        {
            // The handler is written with its full namespace, so it stays bound to
            // Framework.PayLinkManagement.RequestToPayService whatever other types of that simple
            // name the using directives bring in.
            RequestToPayRes res = ExecuteOperation<Framework.PayLinkManagement.RequestToPayService, RequestToPayReq, RequestToPayRes>(request);

            return res;
        }

        /// <summary>
        /// OTP for MobilePay transaction confirmation
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public SendMobilePayOTPRes SendMobilePayOTP(SendMobilePayOTPReq request)
        {
            // Sending the OTP and checking it through CheckMobilePayOTP are separate calls into
            // separate handlers; this class keeps nothing between them, so any link between a sent
            // code and a checked one is held outside this class.
            SendMobilePayOTPRes res = ExecuteOperation<SendMobilePayOTPService, SendMobilePayOTPReq, SendMobilePayOTPRes>(request);

            return res;
        }
        /// <summary>
        /// CheckMobilePayOTP
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public CheckMobilePayOTPRes CheckMobilePayOTP(CheckMobilePayOTPReq request)
        {
            CheckMobilePayOTPRes res = ExecuteOperation<CheckMobilePayOTPService, CheckMobilePayOTPReq, CheckMobilePayOTPRes>(request);

            return res;
        }

        /// <summary>
        /// Confirm Payment Order
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public ConfirmPaymentOrderRes ConfirmPaymentOrder(ConfirmPaymentOrderReq request)
        {
            ConfirmPaymentOrderRes res = ExecuteOperation<ConfirmPaymentOrderService, ConfirmPaymentOrderReq, ConfirmPaymentOrderRes>(request);

            return res;
        }

        #region User Function


        /// <summary>
        /// Static QR codes come from GetStaticQRService, which is separate from the GenerateQR
        /// handler near the top.
        /// </summary>
        public GetStaticQRRes GetStaticQR(GetStaticQRReq request)
        {
            GetStaticQRRes res = ExecuteOperation<GetStaticQRService, GetStaticQRReq, GetStaticQRRes>(request);

            return res;
        }

        /// <summary>
        /// Login, Logout, UpdateToken, ForceUpdatePassword and ForgotPassword each reach their own
        /// handler; any session or token they share is kept outside this class, which holds no
        /// fields.
        /// </summary>
        public LoginRes Login(LoginReq request)
        {
            LoginRes res = ExecuteOperation<LoginService, LoginReq, LoginRes>(request);

            return res;
        }

        public MtnQrGeneratorRes MTNQrGenerator(MtnQrGeneratorReq request)
        {
            MtnQrGeneratorRes res = ExecuteOperation<MTNQrGeneratorService, MtnQrGeneratorReq, MtnQrGeneratorRes>(request);

            return res;
        }

        /// <summary>
        /// The chart and FilterTransactions below are built by separate handlers, and nothing in
        /// this class makes their figures agree.
        /// </summary>
        public BuildTransactionChartRes BuildTransactionChart(BuildTransactionChartReq buildTransactionChartReq)
        {
            BuildTransactionChartRes res = ExecuteOperation<BuildTransactionChartService, BuildTransactionChartReq, BuildTransactionChartRes>(buildTransactionChartReq);

            return res;
        }

        public FilterTransactionRes FilterTransactions(FilterTransactionReq filterTransactionReq)
        {
            FilterTransactionRes res = ExecuteOperation<FilterTransactionsService, FilterTransactionReq, FilterTransactionRes>(filterTransactionReq);

            return res;
        }
        public UpdateTokenRes UpdateToken(UpdateTokenReq updateTokenReq)
        {
            UpdateTokenRes res = ExecuteOperation<UpdateTokenService, UpdateTokenReq, UpdateTokenRes>(updateTokenReq);

            return res;
        }

        /// <summary>
        /// The operation name says RefundTransaction, but the messages are
        /// ConfirmRefundTransferPayLinkReq/Res and the handler is RefundTransactionService; it is
        /// separate from MomoPayRefundTransferService and MTNRefundService in the Refund region.
        /// </summary>
        public ConfirmRefundTransferPayLinkRes RefundTransaction(ConfirmRefundTransferPayLinkReq refundTransactionReq)
        {
            ConfirmRefundTransferPayLinkRes res = ExecuteOperation<RefundTransactionService, ConfirmRefundTransferPayLinkReq, ConfirmRefundTransferPayLinkRes>(refundTransactionReq);

            return res;
        }

        public ISOQRParseRes ParseISOQR(ISOQRParseReq request)
        {
            ISOQRParseRes res = ExecuteOperation<ParseISOQRService, ISOQRParseReq, ISOQRParseRes>(request);
            return res;
        }

        public SendM2MRes M2MTransaction(SendM2MReq request)
        {
            SendM2MRes res = ExecuteOperation<M2MTransactionService, SendM2MReq, SendM2MRes>(request);
            return res;
        }
        /// <summary>
        /// Get Notification list for the user
        /// </summary>
        /// <param name="getNotificationListReq"></param>
        /// <returns></returns>
        public GetNotificationListRes GetNotificationList(GetNotificationListReq getNotificationListReq)
        {
            GetNotificationListRes res = ExecuteOperation<GetNotificationListService, GetNotificationListReq, GetNotificationListRes>(getNotificationListReq);

            return res;
        }
        /// <summary>
        /// OpenSupportTicketLookups is its own call with its own handler; this method does not
        /// fetch lookups first, so a client that needs them calls that operation before opening a
        /// ticket.
        /// </summary>
        public OpenSupportTicketRes OpenSupportTicket(OpenSupportTicketReq openSupportTicketReq)
        {
            OpenSupportTicketRes res = ExecuteOperation<OpenSupportTicketService, OpenSupportTicketReq, OpenSupportTicketRes>(openSupportTicketReq);

            return res;
        }

        public OpenSupportTicketLookupsRes OpenSupportTicketLookups(OpenSupportTicketLookupsReq openSupportTicketLookupsReq)
        {
            OpenSupportTicketLookupsRes res = ExecuteOperation<OpenSupportTicketLookupsService, OpenSupportTicketLookupsReq, OpenSupportTicketLookupsRes>(openSupportTicketLookupsReq);

            return res;
        }
        /// <summary>
        /// send receipt to user email
        /// </summary>
        /// <param name="sendReceiptToEmailReq"></param>
        /// <returns></returns>
        public SendReceiptToEmailRes SendReceiptToEmail(SendReceiptToEmailReq sendReceiptToEmailReq)
        {
            SendReceiptToEmailRes res = ExecuteOperation<SendReceiptToEmailService, SendReceiptToEmailReq, SendReceiptToEmailRes>(sendReceiptToEmailReq);

            return res;
        }
        public ForceUpdatePasswordRes ForceUpdatePassword(ForceUpdatePasswordReq forceUpdatePasswordReq)
        {
            ForceUpdatePasswordRes res = ExecuteOperation<ForceUpdatePasswordService, ForceUpdatePasswordReq, ForceUpdatePasswordRes>(forceUpdatePasswordReq);

            return res;
        }
        public CheckOnlinePinRes CheckOnlinePin(CheckOnlinePinReq checkOnlinePinReq)
        {
            CheckOnlinePinRes res = ExecuteOperation<CheckOnlinePinService, CheckOnlinePinReq, CheckOnlinePinRes>(checkOnlinePinReq);

            return res;
        }
        public GetAdditionalDataRes GetAdditionalData(GetAdditionalDataReq request)
        {
            GetAdditionalDataRes res = ExecuteOperation<GetAdditionalDataService, GetAdditionalDataReq, GetAdditionalDataRes>(request);

            return res;
        }
        public ChangeNotificationSeenRes ChangeNotificationSeen(ChangeNotificationSeenReq checkOnlinePinReq)
        {
            ChangeNotificationSeenRes res = ExecuteOperation<ChangeNotificationSeenService, ChangeNotificationSeenReq, ChangeNotificationSeenRes>(checkOnlinePinReq);

            return res;
        }
        /// <summary>
        /// InitiateOrder, GetOrderStatus, CheckOpenOrders and CancelOrder are independent calls;
        /// this class does not stop a cancel or status query from arriving before an initiate, and
        /// any such rule would have to come from ExecuteOperation or the handlers.
        /// </summary>
        public InitiateOrderRes InitiateOrder(InitiateOrderReq initiateOrderReq)
        {
            InitiateOrderRes res = ExecuteOperation<InitiateOrderService, InitiateOrderReq, InitiateOrderRes>(initiateOrderReq);

            return res;
        }
        public GetOrderStatusRes GetOrderStatus(GetOrderStatusReq request)
        {
            GetOrderStatusRes res = ExecuteOperation<GetOrderStatusService, GetOrderStatusReq, GetOrderStatusRes>(request);

            return res;
        }
        public CheckOpenOrdersRes CheckOpenOrders(CheckOpenOrdersReq request)
        {
            CheckOpenOrdersRes res = ExecuteOperation<CheckOpenOrdersService, CheckOpenOrdersReq, CheckOpenOrdersRes>(request);
            return res;
        }
        public CancelOrderRes CancelOrder(CancelOrderReq request)
        {
            CancelOrderRes res = ExecuteOperation<CancelOrderService, CancelOrderReq, CancelOrderRes>(request);
            return res;
        }

        /// <summary>
        /// Compose3DSTransaction and Process3DSTransaction reach separate handlers with separate
        /// message types; this class carries no state from one to the other, and Fetch3DTransaction
        /// further down reads through yet another handler.
        /// </summary>
        public Compose3DSTransactionRes Compose3DSTransaction(Compose3DSTransactionReq request)
        {
            Compose3DSTransactionRes res = ExecuteOperation<Compose3DSTransactionService, Compose3DSTransactionReq, Compose3DSTransactionRes>(request);

            return res;
        }
        /// <summary>
        /// Logout uses the base PayLinkRequestBase and PayLinkResponseBase directly, so its request
        /// carries only what the base message type defines and the caller gets back a bare
        /// PayLinkResponseBase.
        /// </summary>
        public PayLinkResponseBase Logout(PayLinkRequestBase request)
        {
            PayLinkResponseBase res = ExecuteOperation<LogoutService, PayLinkRequestBase, PayLinkResponseBase>(request);

            return res;
        }

        public Process3DSTransactionRes Process3DSTransaction(Process3DSTransactionReq request)
        {
            Process3DSTransactionRes res = ExecuteOperation<Process3DSTransactionService, Process3DSTransactionReq, Process3DSTransactionRes>(request);

            return res;
        }
        /// <summary>
        /// SMS and email sending (SendEmail below) go to separate handlers; neither is chained to
        /// the other here.
        /// </summary>
        public SendSmsRes SendSms(SendSmsReq request)
        {
            SendSmsRes res = ExecuteOperation<SendSmsService, SendSmsReq, SendSmsRes>(request);

            return res;
        }


        public SendEmailRes SendEmail(SendEmailReq request)
        {
            SendEmailRes res = ExecuteOperation<SendEmailService, SendEmailReq, SendEmailRes>(request);
            return res;
        }

        /// <summary>
        /// The messages for this operation use the Request/Response suffix rather than Req/Res; the
        /// dispatch pattern is otherwise the same.
        /// </summary>
        public PayOnDeliveryResponse PayOnDelivery(PayOnDeliveryRequest request)
        {
            PayOnDeliveryResponse res = ExecuteOperation<PayOnDeliveryService, PayOnDeliveryRequest, PayOnDeliveryResponse>(request);

            return res;
        }


        /// <summary>
        /// Capture and VoidAuthTransaction reach separate handlers; this class neither looks up nor
        /// locks any transaction, so two calls on the same transaction are not serialized here.
        /// </summary>
        public CaptureRes Capture(CaptureReq request)
        {
            CaptureRes res = ExecuteOperation<CaptureService, CaptureReq, CaptureRes>(request);
            return res;
        }

        public ForgotPasswordRes ForgotPassword(ForgotPasswordReq request)
        {
            ForgotPasswordRes res = ExecuteOperation<ForgotPasswordService, ForgotPasswordReq, ForgotPasswordRes>(request);
            return res;
        }


        public NewMerchantInquiryRes NewMerchantInquiry(NewMerchantInquiryReq request)
        {
            NewMerchantInquiryRes res = ExecuteOperation<NewMerchantInquiryService, NewMerchantInquiryReq, NewMerchantInquiryRes>(request);
            return res;
        }

        public CheckAppVersionRes CheckAppVersion(CheckAppVersionReq request)
        {
            CheckAppVersionRes res = ExecuteOperation<CheckAppVersionService, CheckAppVersionReq, CheckAppVersionRes>(request);
            return res;
        }

        /// <summary>
        /// BillersInq, InvoiceInq and PayInvoice are three independent calls; nothing is remembered
        /// between them in this class, so whatever one returns that the next needs must be sent
        /// again by the client.
        /// </summary>
        public BillersInqRes BillersInq(BillersInqReq request)
        {
            BillersInqRes res = ExecuteOperation<BillersInqService, BillersInqReq, BillersInqRes>(request);
            return res;
        }

        public InvoiceInqRes InvoiceInq(InvoiceInqReq request)
        {
            InvoiceInqRes res = ExecuteOperation<InvoiceInqService, InvoiceInqReq, InvoiceInqRes>(request);
            return res;
        }

        public PayInvoiceRes PayInvoice(PayInvoiceReq request)
        {
            PayInvoiceRes res = ExecuteOperation<PayInvoiceService, PayInvoiceReq, PayInvoiceRes>(request);
            return res;
        }

        /// <summary>
        /// SearchOrders and SearchOrderPayments use separate handlers, so orders and their payments
        /// are searched independently of each other.
        /// </summary>
        public SearchOrdersRes SearchOrders(SearchOrdersReq request)
        {
            SearchOrdersRes res = ExecuteOperation<SearchOrdersService, SearchOrdersReq, SearchOrdersRes>(request);
            return res;
        }

        public SearchOrderPaymentsRes SearchOrderPayments(SearchOrderPaymentsReq request)
        {
            SearchOrderPaymentsRes res = ExecuteOperation<SearchOrderPaymentsService, SearchOrderPaymentsReq, SearchOrderPaymentsRes>(request);
            return res;
        }

        public FetchAllMerchantRes FetchAllMerchantData(FetchAllMerchantReq request)
        {
            FetchAllMerchantRes res = ExecuteOperation<FetchAllMerchantDataService, FetchAllMerchantReq, FetchAllMerchantRes>(request);
            return res;
        }

        public VoidAuthTransactionRes VoidAuthTransaction(VoidAuthTransactionReq request)
        {
            VoidAuthTransactionRes res = ExecuteOperation<VoidAuthTransactionService, VoidAuthTransactionReq, VoidAuthTransactionRes>(request);
            return res;
        }

        /// <summary>
        /// The handler is spelled Fetch3DSTransaction, while the method and the message types say
        /// Fetch3DTransaction; look up the handler by its own spelling.
        /// </summary>
        public Fetch3DTransactionRes Fetch3DTransaction(Fetch3DTransactionReq request)
        {
            Fetch3DTransactionRes res = ExecuteOperation<Fetch3DSTransaction, Fetch3DTransactionReq, Fetch3DTransactionRes>(request);
            return res;
        }

        /// <summary>
        /// Country lists come from FetchCountryListService; states come from GetCountryStates
        /// further down through a different handler.
        /// </summary>
        public GetCountryListRes FetchCountryList(GetCountryListReq request)
        {
            GetCountryListRes res = ExecuteOperation<FetchCountryListService, GetCountryListReq, GetCountryListRes>(request);

            return res;
        }
        /// <summary>
        /// The handler class is GenerateQuickCodeServices, plural, unlike most handler names in
        /// this class.
        /// </summary>
        public GenerateQuickCodeRes GenerateQuickCode(GenerateQuickCodeReq request)
        {
            GenerateQuickCodeRes res = ExecuteOperation<GenerateQuickCodeServices, GenerateQuickCodeReq, GenerateQuickCodeRes>(request);

            return res;
        }

        /// <summary>
        /// this function call service for,
        /// 1.Generate LB Secure hash for the LB API
        /// 2.Parse LB secure hash and response
        /// </summary>
        /// <param name="LBAnonymousSecureHashReq"></param>
        /// <returns></returns>
        public LBAnonymousSecureHashRes AnonymousSecureHashOperations(LBAnonymousSecureHashReq LBAnonymousSecureHashReq)
        {
            // Both uses named in the summary reach the same LBAnonymousSecureHashService; this
            // method does not branch, so which one runs is left to the handler and the request.
            LBAnonymousSecureHashRes res = ExecuteOperation<LBAnonymousSecureHashService, LBAnonymousSecureHashReq, LBAnonymousSecureHashRes>(LBAnonymousSecureHashReq);

            return res;
        }

        public void Payment3DSResult()
        {
        }



        /// <summary>
        /// Qualified with Framework.Core so the type argument names that namespace's
        /// TxnPushNotificationsService, which has the same simple name as this method.
        /// </summary>
        public TxnPushNotificationsRes TxnPushNotificationsService(TxnPushNotificationsReq request)
        {
            TxnPushNotificationsRes res = ExecuteOperation<Framework.Core.TxnPushNotificationsService, TxnPushNotificationsReq, TxnPushNotificationsRes>(request);
            return res;
        }
        public ResendOrderNotificationResponse ResendOrderNotification(ResendOrderNotificationRequest request)
        {
            ResendOrderNotificationResponse response = ExecuteOperation<ResendOrderNotificationService, ResendOrderNotificationRequest, ResendOrderNotificationResponse>(request);
            return response;
        }

        public SaveUserSurveyRes SaveUserSurvey(SaveUserSurveyReq request)
        {
            SaveUserSurveyRes response = ExecuteOperation<SaveUserSurveyService, SaveUserSurveyReq, SaveUserSurveyRes>(request);
            return response;
        }

        /// <summary>
        /// GetMerchantInvoiceBalance, GetLastInvoiceTransaction, SearchInvoiceTransactions and
        /// GetLocalInvoice each query through their own handler, and this class keeps none of their
        /// results between calls.
        /// </summary>
        public GetMerchantInvoiceBalanceRes GetMerchantInvoiceBalance(GetMerchantInvoiceBalanceReq request)
        {
            GetMerchantInvoiceBalanceRes response = ExecuteOperation<GetMerchantInvoiceBalanceService, GetMerchantInvoiceBalanceReq, GetMerchantInvoiceBalanceRes>(request);
            return response;
        }

        public GetLastInvoiceTransactionRes GetLastInvoiceTransaction(GetLastInvoiceTransactionReq request)
        {
            GetLastInvoiceTransactionRes response = ExecuteOperation<GetLastInvoiceTransactionService, GetLastInvoiceTransactionReq, GetLastInvoiceTransactionRes>(request);
            return response;
        }

        public SearchInvoiceTransactionsRes SearchInvoiceTransactions(SearchInvoiceTransactionsReq request)
        {
            SearchInvoiceTransactionsRes response = ExecuteOperation<SearchInvoiceTransactionsService, SearchInvoiceTransactionsReq, SearchInvoiceTransactionsRes>(request);
            return response;
        }

        public GetLocalInvoiceRes GetLocalInvoice(GetLocalInvoiceReq request)
        {
            GetLocalInvoiceRes response = ExecuteOperation<GetLocalInvoiceService, GetLocalInvoiceReq, GetLocalInvoiceRes>(request);
            return response;
        }

        /// <summary>
        /// GetYallaCode and PayYallaCodeOrder below are separate calls with separate handlers;
        /// nothing here passes data from one to the other, so whatever ties them together has to
        /// travel in the client's PayYallaCodeOrderReq.
        /// </summary>
        public OrderYallaCodeRespons GetYallaCode(OrderYallaCodeRequest request)
        {
            OrderYallaCodeRespons response = ExecuteOperation<OrderYallaCodeService, OrderYallaCodeRequest, OrderYallaCodeRespons>(request);
            return response;
        }

        public PayYallaCodeOrderRes PayYallaCodeOrder(PayYallaCodeOrderReq request)
        {
            PayYallaCodeOrderRes response = ExecuteOperation<PayYallaCodeOrderService, PayYallaCodeOrderReq, PayYallaCodeOrderRes>(request);
            return response;
        }

        public GetReceiptLinkRes GetReceiptLink(GetReceiptLinkReq request)
        {
            GetReceiptLinkRes response = ExecuteOperation<GetReceiptLinkService, GetReceiptLinkReq, GetReceiptLinkRes>(request);
            return response;
        }

        /// <summary>
        /// InitiateSamsungPay and ApplePayStartSession further down reach separate handlers and
        /// share no message types.
        /// </summary>
        public InitiateSamsungPayRes InitiateSamsungPay(InitiateSamsungPayReq request)
        {
            InitiateSamsungPayRes response = ExecuteOperation<InitiateSamsungPayService, InitiateSamsungPayReq, InitiateSamsungPayRes>(request);
            return response;
        }

        /// <summary>
        /// RegisterMerchant and RegisterTerminal are separate calls; this class does not check that
        /// a merchant exists before a terminal is registered.
        /// </summary>
        public RegisterMerchantRes RegisterMerchant(RegisterMerchantReq request)
        {
            RegisterMerchantRes response = ExecuteOperation<RegisterMerchantService, RegisterMerchantReq, RegisterMerchantRes>(request);
            return response;
        }

        public RegisterTerminalRes RegisterTerminal(RegisterTerminalReq request)
        {
            RegisterTerminalRes response = ExecuteOperation<RegisterTerminalService, RegisterTerminalReq, RegisterTerminalRes>(request);
            return response;
        }

        /// <summary>
        /// CheckCardBalanceForPoint and GenerateOTPForPoint use separate handlers; no balance or
        /// OTP is held here between the two calls.
        /// </summary>
        public CheckCardBalanceForPointRes CheckCardBalanceForPoint(CheckCardBalanceForPointReq request)
        {
            CheckCardBalanceForPointRes response = ExecuteOperation<CheckCardBalanceForPointService, CheckCardBalanceForPointReq,CheckCardBalanceForPointRes>(request);
            return response;
        }

        public GenerateOTPForPointRes GenerateOTPForPoint(GenerateOTPForPointReq request)
        {
            GenerateOTPForPointRes response = ExecuteOperation<GenerateOTPForPointService, GenerateOTPForPointReq, GenerateOTPForPointRes>(request);
            return response;
        }

        public GenerateMerchantCashOTPServiceRes GenerateMerchantCashOTP(GenerateMerchantCashOTPServiceReq request)
        {
            GenerateMerchantCashOTPServiceRes response = ExecuteOperation<GenerateMerchantCashOTPService, GenerateMerchantCashOTPServiceReq, GenerateMerchantCashOTPServiceRes>(request);
            return response;
        }

        /// <summary>
        /// PushPaymentOrder, PushOrderDetails, LastPushOrder, CancelPushOrder and PushOrderStatus
        /// each have their own handler; each call is independent, and this class does not check
        /// which order they arrive in.
        /// </summary>
        public PushPaymentOrderRes PushPaymentOrder(PushPaymentOrderReq request)
        {
            PushPaymentOrderRes response = ExecuteOperation<PushPaymentOrderService, PushPaymentOrderReq, PushPaymentOrderRes>(request);
            return response;
        }

        public PushOrderDetailsRes PushOrderDetails(PushOrderDetailsReq request)
        {
            PushOrderDetailsRes response = ExecuteOperation<PushOrderDetailsService, PushOrderDetailsReq, PushOrderDetailsRes>(request);
            return response;
        }

        public LastPushOrderRes LastPushOrder(LastPushOrderReq request)
        {
            LastPushOrderRes response = ExecuteOperation<LastPushOrderService, LastPushOrderReq, LastPushOrderRes>(request);
            return response;
        }

        public CancelPushOrderRes CancelPushOrder(CancelPushOrderReq request)
        {
            CancelPushOrderRes response = ExecuteOperation<CancelPushOrderService, CancelPushOrderReq, CancelPushOrderRes>(request);
            return response;
        }

        public PushOrderStatusRes PushOrderStatus(PushOrderStatusReq request)
        {
            PushOrderStatusRes response = ExecuteOperation<PushOrderStatusService, PushOrderStatusReq, PushOrderStatusRes>(request);
            return response;
        }
        public ApplePayStartSessionRes ApplePayStartSession(ApplePayStartSessionReq request)
        {

            // Returns the ExecuteOperation result directly; this behaves the same as the
            // assign-then-return form used elsewhere.
            return ExecuteOperation<ApplePayStartSessionService, ApplePayStartSessionReq, ApplePayStartSessionRes >(request);
        }
        /// <summary>
        /// GetCurrencies and FetchExchangeRateService at the end use different handlers; this class
        /// does not combine currency lists with rates.
        /// </summary>
        public GetCurrenciesRes GetCurrencies(GetCurrenciesReq request)
        {
            GetCurrenciesRes response = ExecuteOperation<GetCurrenciesService, GetCurrenciesReq, GetCurrenciesRes>(request);
            return response;

        }
        /// <summary>
        /// Has its own handler, separate from the card and cash payment handlers above.
        /// </summary>
        public PayByBenefitRes PayByBenefit(PayByBenefitReq request)
        {
            PayByBenefitRes res = ExecuteOperation<PayByBenefitService, PayByBenefitReq, PayByBenefitRes>(request);
            return res;
        }

        public BalanceInqRes GetBalanceInquiry(BalanceInqReq request)
        {
            BalanceInqRes res = ExecuteOperation<BalanceInquiryService, BalanceInqReq, BalanceInqRes>(request);
            return res;
        }
        #region "MoMoPay new Services"
        /// <summary>
        /// MoMoPayRegister uses MoMoPayRegisterService, while MoMoPayRegisterAccount below uses
        /// MOMOPayRegisterAccountService with different message types; the two registrations are
        /// not interchangeable.
        /// </summary>
        public MoMoPayRegisterRes MoMoPayRegister(MoMoPayRegisterReq request)
        {
            MoMoPayRegisterRes res = ExecuteOperation<MoMoPayRegisterService, MoMoPayRegisterReq, MoMoPayRegisterRes>(request);
            return res;
        }

        /// <summary>
        /// Resetting a password is split between this call and MoMoPayResetPassword next, each with
        /// its own handler; no state is kept between them in this class, so the client carries
        /// whatever the first step returns into the second.
        /// </summary>
        public GetMoMoPayResetPasswordRes MoMoPayAuthorizeForResetPassword(GetMoMoPayResetPasswordReq request)
        {
            GetMoMoPayResetPasswordRes res = ExecuteOperation<MoMoPayAuthorizeForResetPassword, GetMoMoPayResetPasswordReq, GetMoMoPayResetPasswordRes>(request);
            return res;
        }

        public MoMoPayDoResetPasswordRes MoMoPayResetPassword(MoMoPayDoResetPasswordReq request)
        {
            MoMoPayDoResetPasswordRes res = ExecuteOperation<MOMOPayResetPasswordService, MoMoPayDoResetPasswordReq, MoMoPayDoResetPasswordRes>(request);
            return res;
        }
        /// <summary>
        /// MOMOPayLogin and MOMOPayCheckToken have their own handlers; they do not go through the
        /// general Login or UpdateToken handlers.
        /// </summary>
        public AccountLoginRes MOMOPayLogin(AccountLoginReq request)
        {
            AccountLoginRes res = ExecuteOperation<MOMOPayLoginAccountService, AccountLoginReq, AccountLoginRes>(request);
            return res;
        }

        public CheckTokenRes MOMOPayCheckToken(CheckTokenReq request)
        {
            CheckTokenRes res = ExecuteOperation<MOMOPayCheckTokenService, CheckTokenReq, CheckTokenRes>(request);
            return res;
        }

        public AccountRegisterRes MoMoPayRegisterAccount(AccountRegisterReq request)
        {
            AccountRegisterRes res = ExecuteOperation<MOMOPayRegisterAccountService, AccountRegisterReq, AccountRegisterRes>(request);
            return res;
        }

        public GetMoMoPayMerchantInfoRes MoMoPayGetMerchantInfo(GetMoMoPayMerchantInfoReq request)
        {
            GetMoMoPayMerchantInfoRes res = ExecuteOperation<GetMoMoPayMerchantInfo, GetMoMoPayMerchantInfoReq, GetMoMoPayMerchantInfoRes>(request);
            return res;
        }

        public MOMOPayCheckMerchantIsRegisterRes MOMOPayCheckMerchantIsRegister(MOMOPayCheckMerchantIsRegisterReq request)
        {
            return ExecuteOperation<MOMOPayCheckMerchantIsRegisterService, MOMOPayCheckMerchantIsRegisterReq, MOMOPayCheckMerchantIsRegisterRes>(request);
        }
        #endregion

        #region Tokenization
        /// <summary>
        /// Getting a customer session and listing a customer's cards are separate calls with
        /// separate handlers; no session is kept here between them.
        /// </summary>
        public GetSessionForCustomerRes GetSessionForCustomerToken(GetSessionForCustomerReq request)
        {
            return ExecuteOperation<TokenizationGetSessionForCustomerService, GetSessionForCustomerReq, GetSessionForCustomerRes>(request);
        }

        public GetAllCardsForCustomerRes GetAllCardsForCustomerToken(GetAllCardsForCustomerReq request)
        {
            return ExecuteOperation<TokenizationGetAllCardsForCustomerService, GetAllCardsForCustomerReq, GetAllCardsForCustomerRes>(request);
        }

        /// <summary>
        /// The handler type is MerchantDetails, distinct from FetchMerchantDetailsService used by
        /// FetchMerchantDetails near the top.
        /// </summary>
        public MerchantDetailsRes GetMerchantDetails(MerchantDetailsReq request)
        {
            return ExecuteOperation<MerchantDetails, MerchantDetailsReq, MerchantDetailsRes>(request);
        }
        #endregion

        /// <summary>
        /// Unlike the other operations, this one does not call ExecuteOperation and hands the
        /// request straight to MoMoPayCallBackManager.SetIsReturnCallBack, so none of the handling
        /// that ExecuteOperation wraps around other calls applies here. It returns nothing, so the
        /// caller gets no response body.
        /// </summary>
        public void MoMoPayCallBackURL(MoMoPayCallBackReq request)
        {
           MoMoPayCallBackManager.SetIsReturnCallBack(request);
        }
        /// <summary>
        /// The transfer and its status check in MomoPayCheckTransferStatus below reach separate
        /// handlers; this class does not wait on the transfer or repeat it.
        /// </summary>
        public MomoPayTransferAfterDeliveryServiceRes MomoPayTransferAfterDeliveryService(MomoPayTransferAfterDeliveryServiceReq request)
        {
            return ExecuteOperation<MomoPayTransferAfterDeliveryService, MomoPayTransferAfterDeliveryServiceReq, MomoPayTransferAfterDeliveryServiceRes>(request);
        }

        public MomoPayCheckTransferStatusRes MomoPayCheckTransferStatus(MomoPayCheckTransferStatusReq request)
        {
            return ExecuteOperation<MomoPayCheckTransferStatusService, MomoPayCheckTransferStatusReq, MomoPayCheckTransferStatusRes>(request);
        }

        public GetCountryStateRes GetCountryStates(GetCountryStateReq request)
        {
            return ExecuteOperation<GetCountryStateService, GetCountryStateReq, GetCountryStateRes>(request);
        }


        /// <summary>
        /// The method and its handler share the name GetBankGroupsCategoryCodesService; the type
        /// argument still binds to the handler class, because lookup in a type position considers
        /// types and not methods.
        /// </summary>
        public GetBankGroupsCategoryCodesRes GetBankGroupsCategoryCodesService(GetBankGroupsCategoryCodesReq request)
        {
            return ExecuteOperation<GetBankGroupsCategoryCodesService, GetBankGroupsCategoryCodesReq, GetBankGroupsCategoryCodesRes>(request);

        }
        #endregion
        #region Refund
        public MomoPayRefundTransferRes MomoPayRefundTransferService(MomoPayRefundTransferReq momoPayRefundTransferReq)
        {
            // Three refund paths exist: RefundTransaction near the top and the two in this region.
            // Each uses its own handler and message types, so a change to one does not reach the
            // others.
            MomoPayRefundTransferRes res = ExecuteOperation<MomoPayRefundTransferService, MomoPayRefundTransferReq, MomoPayRefundTransferRes>(momoPayRefundTransferReq);
            return res;

        }

        public MTNRefundRes MTNRefundService(MTNRefundReq _MTNRefundReq)
        {
            MTNRefundRes res = ExecuteOperation<MTNRefundService, MTNRefundReq, MTNRefundRes>(_MTNRefundReq);
            return res;
        }
        #endregion

        #region FinancialTransactions
        /// <summary>
        /// Both the Operation and Merchant namespaces are imported, and each defines
        /// CalculateTotalsReq/Res and CSVFileReq/Res, so these names are written out in full;
        /// shortening them would make the references ambiguous and stop the build.
        /// </summary>
        public Common.Message.FinancialTransactions.Operation.CalculateTotalsRes FinancialTransactionsOperationService(Common.Message.FinancialTransactions.Operation.CalculateTotalsReq _Request)
        {
            Common.Message.FinancialTransactions.Operation.CalculateTotalsRes res = ExecuteOperation<SOLRANEX.PayLinkManagement.FinancialTransactionsOperationService, Common.Message.FinancialTransactions.Operation.CalculateTotalsReq, Common.Message.FinancialTransactions.Operation.CalculateTotalsRes>(_Request);
            return res;
        }

        /// <summary>
        /// Operation-side CSV call; the Merchant-side one at the end of the region uses the
        /// Merchant namespace's CSVFile types and a different handler.
        /// </summary>
        public Common.Message.FinancialTransactions.Operation.CSVFileRes FinancialTransactionsOperationCSVService(Common.Message.FinancialTransactions.Operation.CSVFileReq _Request)
        {
            Common.Message.FinancialTransactions.Operation.CSVFileRes res = ExecuteOperation<SOLRANEX.PayLinkManagement.FinancialTransactionsOperationCSVService, Common.Message.FinancialTransactions.Operation.CSVFileReq, Common.Message.FinancialTransactions.Operation.CSVFileRes>(_Request);
            return res;
        }

        /// <summary>
        /// The handlers in this region are all qualified with SOLRANEX.PayLinkManagement, which
        /// pins them to that namespace; the message types here are not ambiguous and are left
        /// short.
        /// </summary>
        public RequestAndResponceRes FinancialTransactionsOperationGetRequestAndResponceService(RequestAndResponceReq _Request)
        {
            RequestAndResponceRes res = ExecuteOperation<SOLRANEX.PayLinkManagement.FinancialTransactionsOperationGetRequestAndResponceService, RequestAndResponceReq, RequestAndResponceRes>(_Request);
            return res;
        }

        public GetLegsRes FinancialTransactionsOperationGetLegsService(GetLegsReq _Request)
        {
            GetLegsRes res = ExecuteOperation<SOLRANEX.PayLinkManagement.FinancialTransactionsOperationGetLegsService, GetLegsReq, GetLegsRes>(_Request);
            return res;
        }

        public SettleNowRes FinancialTransactionsOperationSettleNowService(SettleNowReq _Request)
        {
            SettleNowRes res = ExecuteOperation<SOLRANEX.PayLinkManagement.FinancialTransactionsOperationSettleNowService, SettleNowReq, SettleNowRes>(_Request);
            return res;
        }
        /// <summary>
        /// This is the Merchant counterpart of FinancialTransactionsOperationService: the short
        /// message names are the same, but the namespace and the handler differ.
        /// </summary>
        public Common.Message.FinancialTransactions.Merchant.CalculateTotalsRes FinancialTransactionsMerchantService(Common.Message.FinancialTransactions.Merchant.CalculateTotalsReq _Request)
        {
            Common.Message.FinancialTransactions.Merchant.CalculateTotalsRes res = ExecuteOperation<SOLRANEX.PayLinkManagement.FinancialTransactionsMerchantService, Common.Message.FinancialTransactions.Merchant.CalculateTotalsReq, Common.Message.FinancialTransactions.Merchant.CalculateTotalsRes>(_Request);
            return res;
        }

        public Common.Message.FinancialTransactions.Merchant.CSVFileRes FinancialTransactionsMerchantCSVService(Common.Message.FinancialTransactions.Merchant.CSVFileReq _Request)
        {
            Common.Message.FinancialTransactions.Merchant.CSVFileRes res = ExecuteOperation<SOLRANEX.PayLinkManagement.FinancialTransactionsMerchantCSVService, Common.Message.FinancialTransactions.Merchant.CSVFileReq, Common.Message.FinancialTransactions.Merchant.CSVFileRes>(_Request);
            return res;
        }
        #endregion
        #region ExchangeRate
        /// <summary>
        /// The handler shares its simple name with this method and is qualified with
        /// SOLRANEX.PayLinkManagement to fix which namespace it comes from.
        /// </summary>
        public FetchExchangeRateRes FetchExchangeRateService(FetchExchangeRateReq request)
        {
            FetchExchangeRateRes res = ExecuteOperation<SOLRANEX.PayLinkManagement.FetchExchangeRateService, FetchExchangeRateReq, FetchExchangeRateRes>(request);
            return res;
        }
        #endregion

    }
}
