/*
 * Fixes the PayLink service's WCF contract: the names and message shapes of its operations, not
 * their behavior. Most operations take one request object and return its paired response.
 * Payment3DSResult takes nothing and, like MoMoPayCallBackURL, returns nothing, and Logout uses
 * the bare PayLinkRequestBase and PayLinkResponseBase. The usings bring in the namespaces where
 * the message types are declared. Two of those namespaces both define CalculateTotals and CSVFile
 * messages, so those four signatures spell out full namespaces.
 */
using Common.Message;
using Common.Message.CubeMessages;
using Common.Message.CubeMessages.PayLink;
using Common.Message.FinancialTransactions;
using Common.Message.FinancialTransactions.Merchant;
using Common.Message.FinancialTransactions.Operation;
using Common.Message.MoMoPayManagement;
using Common.Message.MTNRefund;
using Common.Message.PaylinkExchangeRateMessages;
using Framework.PayLinkManagement.Providors.MTN.ApiModels;
using System.ServiceModel;

namespace SOLRANEX.Services.Interfaces.PayLink
{
    /// <summary>
    /// No Name is given, so WCF names the contract after the interface, and renaming IPayLink
    /// changes the contract that clients bind to.
    /// </summary>
    [ServiceContract]
    public interface IPayLink
    {
        /// <summary>
        /// Each operation's wire name and action come from its method name, so a rename breaks
        /// existing clients. WCF rejects two operations with one name, so overloads would need
        /// distinct Name values. None of these sets IsOneWay, so every call waits for a reply, void
        /// ones included.
        /// </summary>
        [OperationContract]
        ExecuteTransactionRes ExecuteCardAuthorization(ExecuteTransactionReq request);

        /// <summary>
        /// Shares PayByCardReq and PayByCardRes with Authorize. The operation that is called, not
        /// the message type, decides which of the two runs.
        /// </summary>
        [OperationContract]
        PayByCardRes PayByCard(PayByCardReq request);

        [OperationContract]
        PayByCashRes PayByCash(PayByCashReq request);

        [OperationContract]
        PayByCardRes Authorize(PayByCardReq request);

        [OperationContract]
        FetchMerchantDetailsRes FetchMerchantDetails(FetchMerchantDetailsReq request);

        [OperationContract]
        GenerateQRRes GenerateQR(GenerateQRReq request);

        [OperationContract]
        GenerateQRWhatsAppRes GenerateQRWhatsApp(GenerateQRWhatsAppReq request);

        [OperationContract]
        CheckPaymentMethodRes CheckPaymentMethod(CheckPaymentMethodReq request);

        [OperationContract]
        CheckTxnStatusRes CheckTxnStatus(CheckTxnStatusReq request);

        [OperationContract]
        CheckBenefitTxnStatusRes CheckBenefitTxnStatus(CheckBenefitTxnStatusReq request);

        /// <summary>
        /// FetchOrderDetails and GetYallaOrderDetails take and return the same types, so only the
        /// called operation tells them apart.
        /// </summary>
        [OperationContract]
        OrderDetailsInqRes FetchOrderDetails(OrderDetailsInqReq request);

        [OperationContract]
        OrderDetailsInqRes GetYallaOrderDetails(OrderDetailsInqReq request);

        [OperationContract]
        RequestToPayRes RequestToPay(RequestToPayReq request);

        [OperationContract]
        SendMobilePayOTPRes SendMobilePayOTP(SendMobilePayOTPReq request);

        [OperationContract]
        CheckMobilePayOTPRes CheckMobilePayOTP(CheckMobilePayOTPReq request);

        [OperationContract]
        ConfirmPaymentOrderRes ConfirmPaymentOrder(ConfirmPaymentOrderReq request);

        [OperationContract]
        GetStaticQRRes GetStaticQR(GetStaticQRReq request);

        /// <summary>
        /// Login takes LoginReq from Common.Message, while MOMOPayLogin takes AccountLoginReq.
        /// </summary>
        [OperationContract]
        LoginRes Login(LoginReq request);

        [OperationContract]
        MtnQrGeneratorRes MTNQrGenerator(MtnQrGeneratorReq request);

        /// <summary>
        /// By default, parameter names appear as element names in the request body that WCF builds.
        /// Renaming a parameter, such as this one or the _Request parameters below, therefore
        /// changes what clients must send.
        /// </summary>
        [OperationContract]
        BuildTransactionChartRes BuildTransactionChart(BuildTransactionChartReq buildTransactionChartReq);

        [OperationContract]
        FilterTransactionRes FilterTransactions(FilterTransactionReq filterTransactionReq);

        [OperationContract]
        UpdateTokenRes UpdateToken(UpdateTokenReq updateTokenReq);

        /// <summary>
        /// RefundTransaction is carried by ConfirmRefundTransferPayLinkReq and
        /// ConfirmRefundTransferPayLinkRes, which are declared under
        /// Common.Message.CubeMessages.PayLink.
        /// </summary>
        [OperationContract]
        ConfirmRefundTransferPayLinkRes RefundTransaction(ConfirmRefundTransferPayLinkReq refundTransactionReq);

        [OperationContract]
        ISOQRParseRes ParseISOQR(ISOQRParseReq request);

        [OperationContract]
        SendM2MRes M2MTransaction(SendM2MReq request);

        [OperationContract]
        GetNotificationListRes GetNotificationList(GetNotificationListReq getNotificationListReq);

        [OperationContract]
        OpenSupportTicketRes OpenSupportTicket(OpenSupportTicketReq openSupportTicketReq);

        [OperationContract]
        OpenSupportTicketLookupsRes OpenSupportTicketLookups(OpenSupportTicketLookupsReq openSupportTicketLookupsReq);

        [OperationContract]
        SendReceiptToEmailRes SendReceiptToEmail(SendReceiptToEmailReq sendReceiptToEmailReq);

        [OperationContract]
        ForceUpdatePasswordRes ForceUpdatePassword(ForceUpdatePasswordReq forceUpdatePasswordReq);

        [OperationContract]
        CheckOnlinePinRes CheckOnlinePin(CheckOnlinePinReq checkOnlinePinReq);

        [OperationContract]
        GetAdditionalDataRes GetAdditionalData(GetAdditionalDataReq request);

        [OperationContract]
        ChangeNotificationSeenRes ChangeNotificationSeen(ChangeNotificationSeenReq checkOnlinePinReq);

        [OperationContract]
        InitiateOrderRes InitiateOrder(InitiateOrderReq initiateOrderReq);

        [OperationContract]
        GetOrderStatusRes GetOrderStatus(GetOrderStatusReq request);

        [OperationContract]
        CheckOpenOrdersRes CheckOpenOrders(CheckOpenOrdersReq request);

        [OperationContract]
        CancelOrderRes CancelOrder(CancelOrderReq request);

        [OperationContract]
        Compose3DSTransactionRes Compose3DSTransaction(Compose3DSTransactionReq request);

        /// <summary>
        /// Logout has no message types of its own: it takes the base request and returns the base
        /// response, so its message shape is just the base classes' members.
        /// </summary>
        [OperationContract]
        PayLinkResponseBase Logout(PayLinkRequestBase request);

        [OperationContract]
        Process3DSTransactionRes Process3DSTransaction(Process3DSTransactionReq request);

        [OperationContract]
        SendSmsRes SendSms(SendSmsReq request);

        [OperationContract]
        SendEmailRes SendEmail(SendEmailReq request);

        [OperationContract]
        PayOnDeliveryResponse PayOnDelivery(PayOnDeliveryRequest request);

        [OperationContract]
        CaptureRes Capture(CaptureReq request);

        [OperationContract]
        ForgotPasswordRes ForgotPassword(ForgotPasswordReq request);

        [OperationContract]
        NewMerchantInquiryRes NewMerchantInquiry(NewMerchantInquiryReq request);

        [OperationContract]
        CheckAppVersionRes CheckAppVersion(CheckAppVersionReq request);

        [OperationContract]
        BillersInqRes BillersInq(BillersInqReq request);

        [OperationContract]
        InvoiceInqRes InvoiceInq(InvoiceInqReq request);

        [OperationContract]
        PayInvoiceRes PayInvoice(PayInvoiceReq request);

        [OperationContract]
        SearchOrdersRes SearchOrders(SearchOrdersReq request);

        [OperationContract]
        SearchOrderPaymentsRes SearchOrderPayments(SearchOrderPaymentsReq request);

        [OperationContract]
        FetchAllMerchantRes FetchAllMerchantData(FetchAllMerchantReq request);

        /// <summary>
        /// VoidAuthTransactionReq sits in Common.Message.FinancialTransactions beside the Capture,
        /// PayByCard and PayByCash messages.
        /// </summary>
        [OperationContract]
        VoidAuthTransactionRes VoidAuthTransaction(VoidAuthTransactionReq request);

        [OperationContract]
        Fetch3DTransactionRes Fetch3DTransaction(Fetch3DTransactionReq request);

        [OperationContract]
        GetCountryListRes FetchCountryList(GetCountryListReq request);

        [OperationContract]
        GenerateQuickCodeRes GenerateQuickCode(GenerateQuickCodeReq request);

        [OperationContract]
        LBAnonymousSecureHashRes AnonymousSecureHashOperations(LBAnonymousSecureHashReq LBAnonymousSecureHashReq);

        /// <summary>
        /// Takes no parameter and returns void, yet it is request-reply, so a caller still waits
        /// for an empty reply. Any input it uses must come from outside the message body.
        /// </summary>
        [OperationContract]
        void Payment3DSResult();

        [OperationContract]
        TxnPushNotificationsRes TxnPushNotificationsService(TxnPushNotificationsReq request);

        /// <summary>
        /// Uses the Request/Response naming, like PayOnDelivery and GetYallaCode, where most
        /// operations use Req/Res.
        /// </summary>
        [OperationContract]
        ResendOrderNotificationResponse ResendOrderNotification(ResendOrderNotificationRequest request);

        [OperationContract]
        SaveUserSurveyRes SaveUserSurvey(SaveUserSurveyReq request);

        [OperationContract]
        GetMerchantInvoiceBalanceRes GetMerchantInvoiceBalance(GetMerchantInvoiceBalanceReq request);

        [OperationContract]
        GetLastInvoiceTransactionRes GetLastInvoiceTransaction(GetLastInvoiceTransactionReq request);

        [OperationContract]
        SearchInvoiceTransactionsRes SearchInvoiceTransactions(SearchInvoiceTransactionsReq request);

        [OperationContract]
        GetLocalInvoiceRes GetLocalInvoice(GetLocalInvoiceReq request);

        /// <summary>
        /// The response type name OrderYallaCodeRespons is spelled as it is declared in
        /// Common.Message.FinancialTransactions.Operation.
        /// </summary>
        [OperationContract]
        OrderYallaCodeRespons GetYallaCode(OrderYallaCodeRequest request);

        [OperationContract]
        PayYallaCodeOrderRes PayYallaCodeOrder(PayYallaCodeOrderReq request);

        [OperationContract]
        GetReceiptLinkRes GetReceiptLink(GetReceiptLinkReq request);

        [OperationContract]
        InitiateSamsungPayRes InitiateSamsungPay(InitiateSamsungPayReq request);

        [OperationContract]
        RegisterMerchantRes RegisterMerchant(RegisterMerchantReq request);

        [OperationContract]
        RegisterTerminalRes RegisterTerminal(RegisterTerminalReq request);

        [OperationContract]
        CheckCardBalanceForPointRes CheckCardBalanceForPoint(CheckCardBalanceForPointReq request);

        [OperationContract]
        GenerateOTPForPointRes GenerateOTPForPoint(GenerateOTPForPointReq request);

        [OperationContract]
        GenerateMerchantCashOTPServiceRes GenerateMerchantCashOTP(GenerateMerchantCashOTPServiceReq request);

        [OperationContract]
        PushPaymentOrderRes PushPaymentOrder(PushPaymentOrderReq request);

        [OperationContract]
        PushOrderDetailsRes PushOrderDetails(PushOrderDetailsReq request);

        [OperationContract]
        LastPushOrderRes LastPushOrder(LastPushOrderReq request);

        [OperationContract]
        CancelPushOrderRes CancelPushOrder(CancelPushOrderReq request);

        [OperationContract]
        PushOrderStatusRes PushOrderStatus(PushOrderStatusReq request);

        [OperationContract]
        ApplePayStartSessionRes ApplePayStartSession(ApplePayStartSessionReq request);

        [OperationContract]
        GetCurrenciesRes GetCurrencies(GetCurrenciesReq request);

        [OperationContract]
        PayByBenefitRes PayByBenefit(PayByBenefitReq request);

        [OperationContract]
        BalanceInqRes GetBalanceInquiry(BalanceInqReq request);

        /// <summary>
        /// MoMoPayRegister, MoMoPayResetPassword and MOMOPayCheckMerchantIsRegister use messages
        /// declared in Common.Message.MoMoPayManagement. MOMOPayLogin, MOMOPayCheckToken and
        /// MoMoPayRegisterAccount use messages declared in Common.Message.CubeMessages.PayLink.
        /// </summary>
        [OperationContract]
        MoMoPayRegisterRes MoMoPayRegister(MoMoPayRegisterReq request);

        [OperationContract]
        GetMoMoPayResetPasswordRes MoMoPayAuthorizeForResetPassword(GetMoMoPayResetPasswordReq request);

        [OperationContract]
        MoMoPayDoResetPasswordRes MoMoPayResetPassword(MoMoPayDoResetPasswordReq request);

        [OperationContract]
        AccountLoginRes MOMOPayLogin(AccountLoginReq request);

        [OperationContract]
        CheckTokenRes MOMOPayCheckToken(CheckTokenReq request);

        [OperationContract]
        AccountRegisterRes MoMoPayRegisterAccount(AccountRegisterReq request);

        [OperationContract]
        GetMoMoPayMerchantInfoRes MoMoPayGetMerchantInfo(GetMoMoPayMerchantInfoReq request);

        [OperationContract]
        MOMOPayCheckMerchantIsRegisterRes MOMOPayCheckMerchantIsRegister(MOMOPayCheckMerchantIsRegisterReq request);

        [OperationContract]
        GetSessionForCustomerRes GetSessionForCustomerToken(GetSessionForCustomerReq request);

        [OperationContract]
        GetAllCardsForCustomerRes GetAllCardsForCustomerToken(GetAllCardsForCustomerReq request);

        [OperationContract]
        MerchantDetailsRes GetMerchantDetails(MerchantDetailsReq request);

        /// <summary>
        /// Returns void but is not one-way, so the caller of this callback still receives an empty
        /// reply when the operation finishes.
        /// </summary>
        [OperationContract]
        void MoMoPayCallBackURL(MoMoPayCallBackReq request);

        [OperationContract]
        MomoPayTransferAfterDeliveryServiceRes MomoPayTransferAfterDeliveryService(MomoPayTransferAfterDeliveryServiceReq request);

        [OperationContract]
        MomoPayCheckTransferStatusRes MomoPayCheckTransferStatus(MomoPayCheckTransferStatusReq request);

        [OperationContract]
        GetCountryStateRes GetCountryStates(GetCountryStateReq request);

        [OperationContract]
        GetBankGroupsCategoryCodesRes GetBankGroupsCategoryCodesService(GetBankGroupsCategoryCodesReq request);

        [OperationContract]
        MomoPayRefundTransferRes MomoPayRefundTransferService(MomoPayRefundTransferReq momoPayRefundTransferReq);

        /// <summary>
        /// MTNRefundReq and MTNRefundRes come from
        /// Framework.PayLinkManagement.Providors.MTN.ApiModels, as do the MtnQrGenerator messages
        /// above.
        /// </summary>
        [OperationContract]
        MTNRefundRes MTNRefundService(MTNRefundReq _MTNRefundReq);

        /// <summary>
        /// Fully qualified because Common.Message.FinancialTransactions.Operation and
        /// Common.Message.FinancialTransactions.Merchant are both imported, and each declares
        /// CalculateTotalsReq/Res and CSVFileReq/Res. A short name would be ambiguous and would not
        /// compile.
        /// </summary>
        [OperationContract]
        Common.Message.FinancialTransactions.Operation.CalculateTotalsRes FinancialTransactionsOperationService(Common.Message.FinancialTransactions.Operation.CalculateTotalsReq _Request);

        [OperationContract]
        Common.Message.FinancialTransactions.Operation.CSVFileRes FinancialTransactionsOperationCSVService(Common.Message.FinancialTransactions.Operation.CSVFileReq _Request);

        /// <summary>
        /// RequestAndResponce, GetLegs and SettleNow take types declared in
        /// Common.Message.CubeMessages.PayLink, not in the Operation namespace that their method
        /// names point to.
        /// </summary>
        [OperationContract]
        RequestAndResponceRes FinancialTransactionsOperationGetRequestAndResponceService(RequestAndResponceReq _Request);

        [OperationContract]
        GetLegsRes FinancialTransactionsOperationGetLegsService(GetLegsReq _Request);

        [OperationContract]
        SettleNowRes FinancialTransactionsOperationSettleNowService(SettleNowReq _Request);

        /// <summary>
        /// These carry the same simple names as the Operation calls above but are the Merchant
        /// types, so these two operations take distinct messages despite the matching names.
        /// </summary>
        [OperationContract]
        Common.Message.FinancialTransactions.Merchant.CalculateTotalsRes FinancialTransactionsMerchantService(Common.Message.FinancialTransactions.Merchant.CalculateTotalsReq _Request);

        [OperationContract]
        Common.Message.FinancialTransactions.Merchant.CSVFileRes FinancialTransactionsMerchantCSVService(Common.Message.FinancialTransactions.Merchant.CSVFileReq _Request);

        /// <summary>
        /// FetchExchangeRateReq and FetchExchangeRateRes are declared in
        /// Common.Message.CubeMessages.PayLink, while GetCurrencies uses
        /// Common.Message.PaylinkExchangeRateMessages.
        /// </summary>
        [OperationContract]
        FetchExchangeRateRes FetchExchangeRateService(FetchExchangeRateReq request);
    }
}
