// The PayLink operations that hold no logic: each runs PayLinkOperationBase's pipeline, which
// throws NotImplementedException.
using Common.Message;
using Common.Message.CubeMessages;
using Common.Message.CubeMessages.PayLink;
using Common.Message.FinancialTransactions;
using Common.Message.FinancialTransactions.Merchant;
using Common.Message.FinancialTransactions.Operation;
using Common.Message.MoMoPayManagement;
using Common.Message.PaylinkExchangeRateMessages;
using Framework.PayLinkManagement.Providors.MTN.ApiModels;
using Framework.Core;

namespace Framework.Core
{
    /// <summary>
    /// Declared in Framework.Core, which the using directive at the top also imports, so the
    /// namespaces below can name this class without qualification.
    /// </summary>
    public class TxnPushNotificationsService : PayLinkOperationBase<TxnPushNotificationsReq, TxnPushNotificationsRes> { }
}

namespace Framework.PayLinkManagement
{
    /// <summary>
    /// No class below declares members of its own. All it adds is the request and response types it
    /// closes PayLinkOperationBase over, so those two arguments are the only thing that sets these
    /// classes apart in behaviour. Changing either one changes every inherited member typed by
    /// them.
    /// </summary>
    public class RequestToPayService : PayLinkOperationBase<RequestToPayReq, RequestToPayRes> { }
    /// <summary>
    /// None of these classes declares a constructor, so each gets the compiler's public
    /// parameterless one, chained to the base's parameterless constructor. That is what lets
    /// callers create them through new() or Activator.CreateInstance.
    /// </summary>
    public class CancelOrderService : PayLinkOperationBase<CancelOrderReq, CancelOrderRes> { }
    public class CancelPushOrderService : PayLinkOperationBase<CancelPushOrderReq, CancelPushOrderRes> { }
    public class CheckOpenOrdersService : PayLinkOperationBase<CheckOpenOrdersReq, CheckOpenOrdersRes> { }
    public class ConfirmPaymentOrderService : PayLinkOperationBase<ConfirmPaymentOrderReq, ConfirmPaymentOrderRes> { }
    /// <summary>
    /// Closes the base over the same OrderDetailsInqReq and OrderDetailsInqRes as
    /// GetYallaOrderDetailsService. The two therefore have identical closed base types, and only
    /// their class names and namespaces distinguish them.
    /// </summary>
    public class FetchOrderDetailsService : PayLinkOperationBase<OrderDetailsInqReq, OrderDetailsInqRes> { }
    public class GetOrderStatusService : PayLinkOperationBase<GetOrderStatusReq, GetOrderStatusRes> { }
    public class InitiateOrderService : PayLinkOperationBase<InitiateOrderReq, InitiateOrderRes> { }
    public class LastPushOrderService : PayLinkOperationBase<LastPushOrderReq, LastPushOrderRes> { }
    public class PushOrderDetailsService : PayLinkOperationBase<PushOrderDetailsReq, PushOrderDetailsRes> { }
    public class PushOrderStatusService : PayLinkOperationBase<PushOrderStatusReq, PushOrderStatusRes> { }
    public class PushPaymentOrderService : PayLinkOperationBase<PushPaymentOrderReq, PushPaymentOrderRes> { }
    /// <summary>
    /// Its message types end in Request and Response, as PayOnDeliveryService's do, while most
    /// pairs here end in Req and Res. Any search for an operation's messages by suffix has to allow
    /// for both forms.
    /// </summary>
    public class ResendOrderNotificationService : PayLinkOperationBase<ResendOrderNotificationRequest, ResendOrderNotificationResponse> { }
    public class SearchOrderPaymentsService : PayLinkOperationBase<SearchOrderPaymentsReq, SearchOrderPaymentsRes> { }
    public class SearchOrdersService : PayLinkOperationBase<SearchOrdersReq, SearchOrdersRes> { }
}

namespace Framework.PayLinkManagement.FinancialTransactions.Local
{
    /// <summary>
    /// Class names in this group do not always match their message names: RefundTransactionService
    /// takes ConfirmRefundTransferPayLinkReq and M2MTransactionService takes SendM2MReq. Find a
    /// class's messages from its type arguments, not from its name.
    /// </summary>
    public class BalanceInquiryService : PayLinkOperationBase<BalanceInqReq, BalanceInqRes> { }
    public class CaptureService : PayLinkOperationBase<CaptureReq, CaptureRes> { }
    public class M2MTransactionService : PayLinkOperationBase<SendM2MReq, SendM2MRes> { }
    public class PayByCashService : PayLinkOperationBase<PayByCashReq, PayByCashRes> { }
    public class PayOnDeliveryService : PayLinkOperationBase<PayOnDeliveryRequest, PayOnDeliveryResponse> { }
    public class RefundTransactionService : PayLinkOperationBase<ConfirmRefundTransferPayLinkReq, ConfirmRefundTransferPayLinkRes> { }
    public class VoidAuthTransactionService : PayLinkOperationBase<VoidAuthTransactionReq, VoidAuthTransactionRes> { }
}

namespace Framework.PayLinkManagement.Providors.MTN
{
    /// <summary>
    /// Like every simple type name here, the MTN message types must resolve to exactly one type
    /// across the imported namespaces. A second imported declaration of the same name would stop
    /// the code compiling.
    /// </summary>
    public class MTNQrGeneratorService : PayLinkOperationBase<MtnQrGeneratorReq, MtnQrGeneratorRes> { }
    public class MTNRefundService : PayLinkOperationBase<MTNRefundReq, MTNRefundRes> { }
}

namespace Framework.Yalla5
{
    /// <summary>
    /// Shares its request and response types with FetchOrderDetailsService, so a request body built
    /// for one deserializes as a request for the other.
    /// </summary>
    public class GetYallaOrderDetailsService : PayLinkOperationBase<OrderDetailsInqReq, OrderDetailsInqRes> { }
    public class OrderYallaCodeService : PayLinkOperationBase<OrderYallaCodeRequest, OrderYallaCodeRespons> { }
    public class PayYallaCodeOrderService : PayLinkOperationBase<PayYallaCodeOrderReq, PayYallaCodeOrderRes> { }
}

namespace SOLRANEX.PayLinkManagement
{
    /// <summary>
    /// The Operation and Merchant namespaces are both imported and each holds a CalculateTotalsReq
    /// and a CalculateTotalsRes, so the simple names would be ambiguous. Full qualification picks
    /// the Operation ones here.
    /// </summary>
    public class FinancialTransactionsOperationService : PayLinkOperationBase<Common.Message.FinancialTransactions.Operation.CalculateTotalsReq, Common.Message.FinancialTransactions.Operation.CalculateTotalsRes> { }
    /// <summary>
    /// Fully qualified for the same reason: CSVFileReq and CSVFileRes exist in both the Operation
    /// and Merchant namespaces.
    /// </summary>
    public class FinancialTransactionsOperationCSVService : PayLinkOperationBase<Common.Message.FinancialTransactions.Operation.CSVFileReq, Common.Message.FinancialTransactions.Operation.CSVFileRes> { }
    /// <summary>
    /// RequestAndResponceReq and the GetLegs and SettleNow types appear under their simple names,
    /// so no two imported namespaces declare a type with any of those names.
    /// </summary>
    public class FinancialTransactionsOperationGetRequestAndResponceService : PayLinkOperationBase<RequestAndResponceReq, RequestAndResponceRes> { }
    public class FinancialTransactionsOperationGetLegsService : PayLinkOperationBase<GetLegsReq, GetLegsRes> { }
    public class FinancialTransactionsOperationSettleNowService : PayLinkOperationBase<SettleNowReq, SettleNowRes> { }
    /// <summary>
    /// The Merchant counterpart of FinancialTransactionsOperationService. The simple type names
    /// match but the types differ, so the two classes take differently typed requests.
    /// </summary>
    public class FinancialTransactionsMerchantService : PayLinkOperationBase<Common.Message.FinancialTransactions.Merchant.CalculateTotalsReq, Common.Message.FinancialTransactions.Merchant.CalculateTotalsRes> { }
    public class FinancialTransactionsMerchantCSVService : PayLinkOperationBase<Common.Message.FinancialTransactions.Merchant.CSVFileReq, Common.Message.FinancialTransactions.Merchant.CSVFileRes> { }
    public class FetchExchangeRateService : PayLinkOperationBase<FetchExchangeRateReq, FetchExchangeRateRes> { }
    public class BuildTransactionChartService : PayLinkOperationBase<BuildTransactionChartReq, BuildTransactionChartRes> { }
    public class ChangeNotificationSeenService : PayLinkOperationBase<ChangeNotificationSeenReq, ChangeNotificationSeenRes> { }
    public class CheckAppVersionService : PayLinkOperationBase<CheckAppVersionReq, CheckAppVersionRes> { }
    public class CheckBenefitTxnStatusService : PayLinkOperationBase<CheckBenefitTxnStatusReq, CheckBenefitTxnStatusRes> { }
    public class CheckCardBalanceForPointService : PayLinkOperationBase<CheckCardBalanceForPointReq, CheckCardBalanceForPointRes> { }
    public class CheckMobilePayOTPService : PayLinkOperationBase<CheckMobilePayOTPReq, CheckMobilePayOTPRes> { }
    public class CheckOnlinePinService : PayLinkOperationBase<CheckOnlinePinReq, CheckOnlinePinRes> { }
    public class CheckPaymentMethodService : PayLinkOperationBase<CheckPaymentMethodReq, CheckPaymentMethodRes> { }
    public class CheckTxnStatusService : PayLinkOperationBase<CheckTxnStatusReq, CheckTxnStatusRes> { }
    public class Compose3DSTransactionService : PayLinkOperationBase<Compose3DSTransactionReq, Compose3DSTransactionRes> { }
    /// <summary>
    /// ExecuteTransaction, Fetch3DSTransaction and MerchantDetails carry no Service suffix. Code
    /// that finds operations by class name, as the example program's op verb does through
    /// Type.Name, must use these names exactly.
    /// </summary>
    public class ExecuteTransaction : PayLinkOperationBase<ExecuteTransactionReq, ExecuteTransactionRes> { }
    /// <summary>
    /// Its request type is Fetch3DTransactionReq, so the class name and the message names cannot be
    /// derived from one another.
    /// </summary>
    public class Fetch3DSTransaction : PayLinkOperationBase<Fetch3DTransactionReq, Fetch3DTransactionRes> { }
    public class FetchAllMerchantDataService : PayLinkOperationBase<FetchAllMerchantReq, FetchAllMerchantRes> { }
    /// <summary>
    /// The class and its messages use different prefixes (Fetch against Get), as the Tokenization
    /// classes further down also do.
    /// </summary>
    public class FetchCountryListService : PayLinkOperationBase<GetCountryListReq, GetCountryListRes> { }
    public class FetchMerchantDetailsService : PayLinkOperationBase<FetchMerchantDetailsReq, FetchMerchantDetailsRes> { }
    public class FilterTransactionsService : PayLinkOperationBase<FilterTransactionReq, FilterTransactionRes> { }
    public class ForceUpdatePasswordService : PayLinkOperationBase<ForceUpdatePasswordReq, ForceUpdatePasswordRes> { }
    public class ForgotPasswordService : PayLinkOperationBase<ForgotPasswordReq, ForgotPasswordRes> { }
    public class GenerateMerchantCashOTPService : PayLinkOperationBase<GenerateMerchantCashOTPServiceReq, GenerateMerchantCashOTPServiceRes> { }
    public class GenerateOTPForPointService : PayLinkOperationBase<GenerateOTPForPointReq, GenerateOTPForPointRes> { }
    public class GenerateQuickCodeServices : PayLinkOperationBase<GenerateQuickCodeReq, GenerateQuickCodeRes> { }
    public class GetAdditionalDataService : PayLinkOperationBase<GetAdditionalDataReq, GetAdditionalDataRes> { }
    public class GetBankGroupsCategoryCodesService : PayLinkOperationBase<GetBankGroupsCategoryCodesReq, GetBankGroupsCategoryCodesRes> { }
    public class GetCountryStateService : PayLinkOperationBase<GetCountryStateReq, GetCountryStateRes> { }
    public class GetCurrenciesService : PayLinkOperationBase<GetCurrenciesReq, GetCurrenciesRes> { }
    public class GetNotificationListService : PayLinkOperationBase<GetNotificationListReq, GetNotificationListRes> { }
    public class GetReceiptLinkService : PayLinkOperationBase<GetReceiptLinkReq, GetReceiptLinkRes> { }
    public class LoginService : PayLinkOperationBase<LoginReq, LoginRes> { }
    /// <summary>
    /// Closes the base over PayLinkRequestBase and PayLinkResponseBase themselves. Its request
    /// therefore carries only the base type's members, and its response is the bare base response.
    /// </summary>
    public class LogoutService : PayLinkOperationBase<PayLinkRequestBase, PayLinkResponseBase> { }
    public class MerchantDetails : PayLinkOperationBase<MerchantDetailsReq, MerchantDetailsRes> { }
    public class OpenSupportTicketLookupsService : PayLinkOperationBase<OpenSupportTicketLookupsReq, OpenSupportTicketLookupsRes> { }
    public class OpenSupportTicketService : PayLinkOperationBase<OpenSupportTicketReq, OpenSupportTicketRes> { }
    public class PayByBenefitService : PayLinkOperationBase<PayByBenefitReq, PayByBenefitRes> { }
    public class PayByCardService : PayLinkOperationBase<PayByCardReq, PayByCardRes> { }
    public class Process3DSTransactionService : PayLinkOperationBase<Process3DSTransactionReq, Process3DSTransactionRes> { }
    public class SaveUserSurveyService : PayLinkOperationBase<SaveUserSurveyReq, SaveUserSurveyRes> { }
    public class SendEmailService : PayLinkOperationBase<SendEmailReq, SendEmailRes> { }
    public class SendMobilePayOTPService : PayLinkOperationBase<SendMobilePayOTPReq, SendMobilePayOTPRes> { }
    public class SendReceiptToEmailService : PayLinkOperationBase<SendReceiptToEmailReq, SendReceiptToEmailRes> { }
    public class SendSmsService : PayLinkOperationBase<SendSmsReq, SendSmsRes> { }
    public class TokenizationGetAllCardsForCustomerService : PayLinkOperationBase<GetAllCardsForCustomerReq, GetAllCardsForCustomerRes> { }
    public class TokenizationGetSessionForCustomerService : PayLinkOperationBase<GetSessionForCustomerReq, GetSessionForCustomerRes> { }
    public class UpdateTokenService : PayLinkOperationBase<UpdateTokenReq, UpdateTokenRes> { }
}

namespace SOLRANEX.PayLinkManagement.ApplePay
{
    /// <summary>
    /// A namespace affects only a class's full name. Moving a class elsewhere changes the name that
    /// any qualified reference or full-name lookup must use.
    /// </summary>
    public class ApplePayStartSessionService : PayLinkOperationBase<ApplePayStartSessionReq, ApplePayStartSessionRes> { }
    public class InitiateSamsungPayService : PayLinkOperationBase<InitiateSamsungPayReq, InitiateSamsungPayRes> { }
}

namespace SOLRANEX.PayLinkManagement.Cube.BuildLbAnonymousDataService
{
    /// <summary>
    /// BuildLbAnonymousDataService is the last segment of a namespace here, not a type, so looking
    /// it up by class name finds nothing.
    /// </summary>
    public class LBAnonymousSecureHashService : PayLinkOperationBase<LBAnonymousSecureHashReq, LBAnonymousSecureHashRes> { }
}

namespace SOLRANEX.PayLinkManagement.Institution
{
    public class NewMerchantInquiryService : PayLinkOperationBase<NewMerchantInquiryReq, NewMerchantInquiryRes> { }
    public class RegisterMerchantService : PayLinkOperationBase<RegisterMerchantReq, RegisterMerchantRes> { }
    public class RegisterTerminalService : PayLinkOperationBase<RegisterTerminalReq, RegisterTerminalRes> { }
}

namespace SOLRANEX.PayLinkManagement.MomoPay.MomppayNonSecure
{
    /// <summary>
    /// CheckTokenReq, AccountLoginReq and AccountRegisterReq carry no MoMoPay prefix. Like every
    /// other simple name here, they must resolve to exactly one imported type.
    /// </summary>
    public class MOMOPayCheckMerchantIsRegisterService : PayLinkOperationBase<MOMOPayCheckMerchantIsRegisterReq, MOMOPayCheckMerchantIsRegisterRes> { }
    public class MOMOPayCheckTokenService : PayLinkOperationBase<CheckTokenReq, CheckTokenRes> { }
    public class MOMOPayLoginAccountService : PayLinkOperationBase<AccountLoginReq, AccountLoginRes> { }
    public class MOMOPayRegisterAccountService : PayLinkOperationBase<AccountRegisterReq, AccountRegisterRes> { }
    public class MOMOPayResetPasswordService : PayLinkOperationBase<MoMoPayDoResetPasswordReq, MoMoPayDoResetPasswordRes> { }
    /// <summary>
    /// C# names are case-sensitive, so MoMoPayRegisterService, MOMOPayRegisterAccountService and
    /// MomoPayCheckTransferStatusService are distinct as written. An exact-name lookup such as the
    /// op verb's must match their casing too.
    /// </summary>
    public class MoMoPayRegisterService : PayLinkOperationBase<MoMoPayRegisterReq, MoMoPayRegisterRes> { }
    public class MomoPayCheckTransferStatusService : PayLinkOperationBase<MomoPayCheckTransferStatusReq, MomoPayCheckTransferStatusRes> { }
    public class MomoPayRefundTransferService : PayLinkOperationBase<MomoPayRefundTransferReq, MomoPayRefundTransferRes> { }
    public class MomoPayTransferAfterDeliveryService : PayLinkOperationBase<MomoPayTransferAfterDeliveryServiceReq, MomoPayTransferAfterDeliveryServiceRes> { }
}

namespace SOLRANEX.PayLinkManagement.Pwms
{
    /// <summary>
    /// ParseISOQRService takes ISOQRParseReq, the same words in another order.
    /// </summary>
    public class GetStaticQRService : PayLinkOperationBase<GetStaticQRReq, GetStaticQRRes> { }
    public class ParseISOQRService : PayLinkOperationBase<ISOQRParseReq, ISOQRParseRes> { }
}

namespace SOLRANEX.YallaBillManagement
{
    public class BillersInqService : PayLinkOperationBase<BillersInqReq, BillersInqRes> { }
    public class GetLastInvoiceTransactionService : PayLinkOperationBase<GetLastInvoiceTransactionReq, GetLastInvoiceTransactionRes> { }
    public class GetLocalInvoiceService : PayLinkOperationBase<GetLocalInvoiceReq, GetLocalInvoiceRes> { }
    public class GetMerchantInvoiceBalanceService : PayLinkOperationBase<GetMerchantInvoiceBalanceReq, GetMerchantInvoiceBalanceRes> { }
    public class InvoiceInqService : PayLinkOperationBase<InvoiceInqReq, InvoiceInqRes> { }
    public class PayInvoiceService : PayLinkOperationBase<PayInvoiceReq, PayInvoiceRes> { }
    public class SearchInvoiceTransactionsService : PayLinkOperationBase<SearchInvoiceTransactionsReq, SearchInvoiceTransactionsRes> { }
}
