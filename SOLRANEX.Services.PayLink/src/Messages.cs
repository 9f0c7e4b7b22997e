// The requests and responses of the PayLink operations that hold no logic.
using Common.Message.CubeMessages.PayLink;

namespace Common.Message
{
    /// <summary>
    /// Pairs with CheckAppVersionRes as the messages of IPayLink.CheckAppVersion. It adds nothing
    /// to PayLinkRequestBase, so the request carries only the base members until a property is
    /// added here.
    /// </summary>
    public class CheckAppVersionReq : PayLinkRequestBase { }
    public class CheckAppVersionRes : PayLinkResponseBase { }
    /// <summary>
    /// The request and response of ForceUpdatePassword. Like each class in these namespaces, it
    /// adds no member of its own.
    /// </summary>
    public class ForceUpdatePasswordReq : PayLinkRequestBase { }
    public class ForceUpdatePasswordRes : PayLinkResponseBase { }
    public class ForgotPasswordReq : PayLinkRequestBase { }
    public class ForgotPasswordRes : PayLinkResponseBase { }
    /// <summary>
    /// Used by IPayLink.Login. MOMOPayLogin takes AccountLoginReq from
    /// Common.Message.CubeMessages.PayLink instead.
    /// </summary>
    public class LoginReq : PayLinkRequestBase { }
    public class LoginRes : PayLinkResponseBase { }
    public class UpdateTokenReq : PayLinkRequestBase { }
    public class UpdateTokenRes : PayLinkResponseBase { }
}

namespace Common.Message.CubeMessages.PayLink
{
    /// <summary>
    /// These serve MOMOPayLogin, while AccountRegisterReq and AccountRegisterRes below serve
    /// MoMoPayRegisterAccount.
    /// </summary>
    public class AccountLoginReq : PayLinkRequestBase { }
    public class AccountLoginRes : PayLinkResponseBase { }
    public class AccountRegisterReq : PayLinkRequestBase { }
    public class AccountRegisterRes : PayLinkResponseBase { }
    public class ApplePayStartSessionReq : PayLinkRequestBase { }
    public class ApplePayStartSessionRes : PayLinkResponseBase { }
    /// <summary>
    /// BalanceInqReq is the request of GetBalanceInquiry, whose method name differs from the type
    /// name.
    /// </summary>
    public class BalanceInqReq : PayLinkRequestBase { }
    public class BalanceInqRes : PayLinkResponseBase { }
    public class BillersInqReq : PayLinkRequestBase { }
    public class BillersInqRes : PayLinkResponseBase { }
    public class BuildTransactionChartReq : PayLinkRequestBase { }
    public class BuildTransactionChartRes : PayLinkResponseBase { }
    public class ChangeNotificationSeenReq : PayLinkRequestBase { }
    public class ChangeNotificationSeenRes : PayLinkResponseBase { }
    /// <summary>
    /// Separate from CheckTxnStatusReq, because CheckBenefitTxnStatus and CheckTxnStatus are
    /// distinct operations with distinct messages.
    /// </summary>
    public class CheckBenefitTxnStatusReq : PayLinkRequestBase { }
    public class CheckBenefitTxnStatusRes : PayLinkResponseBase { }
    public class CheckCardBalanceForPointReq : PayLinkRequestBase { }
    public class CheckCardBalanceForPointRes : PayLinkResponseBase { }
    public class CheckMobilePayOTPReq : PayLinkRequestBase { }
    public class CheckMobilePayOTPRes : PayLinkResponseBase { }
    public class CheckOnlinePinReq : PayLinkRequestBase { }
    public class CheckOnlinePinRes : PayLinkResponseBase { }
    public class CheckPaymentMethodReq : PayLinkRequestBase { }
    public class CheckPaymentMethodRes : PayLinkResponseBase { }
    /// <summary>
    /// CheckTokenReq and CheckTokenRes serve MOMOPayCheckToken.
    /// </summary>
    public class CheckTokenReq : PayLinkRequestBase { }
    public class CheckTokenRes : PayLinkResponseBase { }
    public class CheckTxnStatusReq : PayLinkRequestBase { }
    public class CheckTxnStatusRes : PayLinkResponseBase { }
    /// <summary>
    /// Compose3DSTransaction and Process3DSTransaction each have their own pair here, and
    /// Fetch3DTransaction has a third. Payment3DSResult has none, since it carries no message.
    /// </summary>
    public class Compose3DSTransactionReq : PayLinkRequestBase { }
    public class Compose3DSTransactionRes : PayLinkResponseBase { }
    /// <summary>
    /// The messages of IPayLink.RefundTransaction, whose method name does not follow the type name.
    /// </summary>
    public class ConfirmRefundTransferPayLinkReq : PayLinkRequestBase { }
    public class ConfirmRefundTransferPayLinkRes : PayLinkResponseBase { }
    public class Fetch3DTransactionReq : PayLinkRequestBase { }
    public class Fetch3DTransactionRes : PayLinkResponseBase { }
    /// <summary>
    /// These serve FetchExchangeRateService, while the GetCurrencies messages are declared in
    /// Common.Message.PaylinkExchangeRateMessages.
    /// </summary>
    public class FetchExchangeRateReq : PayLinkRequestBase { }
    public class FetchExchangeRateRes : PayLinkResponseBase { }
    public class FilterTransactionReq : PayLinkRequestBase { }
    public class FilterTransactionRes : PayLinkResponseBase { }
    public class GenerateOTPForPointReq : PayLinkRequestBase { }
    public class GenerateOTPForPointRes : PayLinkResponseBase { }
    public class GenerateQuickCodeReq : PayLinkRequestBase { }
    public class GenerateQuickCodeRes : PayLinkResponseBase { }
    public class GetAdditionalDataReq : PayLinkRequestBase { }
    public class GetAdditionalDataRes : PayLinkResponseBase { }
    /// <summary>
    /// GetAllCardsForCustomerToken and GetSessionForCustomerToken each take one of the two
    /// ForCustomer pairs declared here.
    /// </summary>
    public class GetAllCardsForCustomerReq : PayLinkRequestBase { }
    public class GetAllCardsForCustomerRes : PayLinkResponseBase { }
    /// <summary>
    /// These serve GetBankGroupsCategoryCodesService.
    /// </summary>
    public class GetBankGroupsCategoryCodesReq : PayLinkRequestBase { }
    public class GetBankGroupsCategoryCodesRes : PayLinkResponseBase { }
    /// <summary>
    /// GetCountryListReq serves FetchCountryList, and GetCountryStateReq below serves
    /// GetCountryStates.
    /// </summary>
    public class GetCountryListReq : PayLinkRequestBase { }
    public class GetCountryListRes : PayLinkResponseBase { }
    public class GetCountryStateReq : PayLinkRequestBase { }
    public class GetCountryStateRes : PayLinkResponseBase { }
    public class GetLastInvoiceTransactionReq : PayLinkRequestBase { }
    public class GetLastInvoiceTransactionRes : PayLinkResponseBase { }
    /// <summary>
    /// GetLegsReq serves FinancialTransactionsOperationGetLegsService, even though it is declared
    /// here and not in the Operation namespace.
    /// </summary>
    public class GetLegsReq : PayLinkRequestBase { }
    public class GetLegsRes : PayLinkResponseBase { }
    public class GetLocalInvoiceReq : PayLinkRequestBase { }
    public class GetLocalInvoiceRes : PayLinkResponseBase { }
    public class GetNotificationListReq : PayLinkRequestBase { }
    public class GetNotificationListRes : PayLinkResponseBase { }
    public class GetReceiptLinkReq : PayLinkRequestBase { }
    public class GetReceiptLinkRes : PayLinkResponseBase { }
    public class GetSessionForCustomerReq : PayLinkRequestBase { }
    public class GetSessionForCustomerRes : PayLinkResponseBase { }
    public class GetStaticQRReq : PayLinkRequestBase { }
    public class GetStaticQRRes : PayLinkResponseBase { }
    /// <summary>
    /// ISOQRParseReq serves ParseISOQR.
    /// </summary>
    public class ISOQRParseReq : PayLinkRequestBase { }
    public class ISOQRParseRes : PayLinkResponseBase { }
    public class InitiateSamsungPayReq : PayLinkRequestBase { }
    public class InitiateSamsungPayRes : PayLinkResponseBase { }
    public class InvoiceInqReq : PayLinkRequestBase { }
    public class InvoiceInqRes : PayLinkResponseBase { }
    /// <summary>
    /// These serve AnonymousSecureHashOperations, whose IPayLink parameter shares the type's name,
    /// LBAnonymousSecureHashReq.
    /// </summary>
    public class LBAnonymousSecureHashReq : PayLinkRequestBase { }
    public class LBAnonymousSecureHashRes : PayLinkResponseBase { }
    public class OpenSupportTicketLookupsReq : PayLinkRequestBase { }
    public class OpenSupportTicketLookupsRes : PayLinkResponseBase { }
    public class OpenSupportTicketReq : PayLinkRequestBase { }
    public class OpenSupportTicketRes : PayLinkResponseBase { }
    public class PayByBenefitReq : PayLinkRequestBase { }
    public class PayByBenefitRes : PayLinkResponseBase { }
    public class PayInvoiceReq : PayLinkRequestBase { }
    public class PayInvoiceRes : PayLinkResponseBase { }
    /// <summary>
    /// These serve PayOnDelivery. They use Request and Response suffixes rather than Req and Res,
    /// so search by both when looking up a type.
    /// </summary>
    public class PayOnDeliveryRequest : PayLinkRequestBase { }
    public class PayOnDeliveryResponse : PayLinkResponseBase { }
    public class Process3DSTransactionReq : PayLinkRequestBase { }
    public class Process3DSTransactionRes : PayLinkResponseBase { }
    /// <summary>
    /// These serve FinancialTransactionsOperationGetRequestAndResponceService, and the type name is
    /// spelled as IPayLink uses it.
    /// </summary>
    public class RequestAndResponceReq : PayLinkRequestBase { }
    public class RequestAndResponceRes : PayLinkResponseBase { }
    public class RequestToPayReq : PayLinkRequestBase { }
    public class RequestToPayRes : PayLinkResponseBase { }
    public class SaveUserSurveyReq : PayLinkRequestBase { }
    public class SaveUserSurveyRes : PayLinkResponseBase { }
    public class SearchInvoiceTransactionsReq : PayLinkRequestBase { }
    public class SearchInvoiceTransactionsRes : PayLinkResponseBase { }
    /// <summary>
    /// SendEmail and SendReceiptToEmail take different pairs: SendEmailReq here and
    /// SendReceiptToEmailReq below.
    /// </summary>
    public class SendEmailReq : PayLinkRequestBase { }
    public class SendEmailRes : PayLinkResponseBase { }
    /// <summary>
    /// These serve M2MTransaction.
    /// </summary>
    public class SendM2MReq : PayLinkRequestBase { }
    public class SendM2MRes : PayLinkResponseBase { }
    public class SendMobilePayOTPReq : PayLinkRequestBase { }
    public class SendMobilePayOTPRes : PayLinkResponseBase { }
    public class SendReceiptToEmailReq : PayLinkRequestBase { }
    public class SendReceiptToEmailRes : PayLinkResponseBase { }
    public class SendSmsReq : PayLinkRequestBase { }
    public class SendSmsRes : PayLinkResponseBase { }
    /// <summary>
    /// These serve FinancialTransactionsOperationSettleNowService.
    /// </summary>
    public class SettleNowReq : PayLinkRequestBase { }
    public class SettleNowRes : PayLinkResponseBase { }
    /// <summary>
    /// These serve TxnPushNotificationsService.
    /// </summary>
    public class TxnPushNotificationsReq : PayLinkRequestBase { }
    public class TxnPushNotificationsRes : PayLinkResponseBase { }
}

namespace Common.Message.FinancialTransactions
{
    /// <summary>
    /// Capture, VoidAuthTransaction and the card and cash payments take their messages from this
    /// namespace.
    /// </summary>
    public class CaptureReq : PayLinkRequestBase { }
    public class CaptureRes : PayLinkResponseBase { }
    /// <summary>
    /// Shared by PayByCard and Authorize: both take PayByCardReq and return PayByCardRes.
    /// </summary>
    public class PayByCardReq : PayLinkRequestBase { }
    public class PayByCardRes : PayLinkResponseBase { }
    public class PayByCashReq : PayLinkRequestBase { }
    public class PayByCashRes : PayLinkResponseBase { }
    public class VoidAuthTransactionReq : PayLinkRequestBase { }
    public class VoidAuthTransactionRes : PayLinkResponseBase { }
}

namespace Common.Message.FinancialTransactions.Merchant
{
    /// <summary>
    /// The same simple names exist in the Operation namespace. FinancialTransactionsMerchantService
    /// and FinancialTransactionsMerchantCSVService reach these types by their full names.
    /// </summary>
    public class CalculateTotalsReq : PayLinkRequestBase { }
    public class CalculateTotalsRes : PayLinkResponseBase { }
    public class CSVFileReq : PayLinkRequestBase { }
    public class CSVFileRes : PayLinkResponseBase { }
    /// <summary>
    /// FetchAllMerchantReq serves FetchAllMerchantData.
    /// </summary>
    public class FetchAllMerchantReq : PayLinkRequestBase { }
    public class FetchAllMerchantRes : PayLinkResponseBase { }
    /// <summary>
    /// FetchMerchantDetails uses this pair. GetMerchantDetails uses MerchantDetailsReq and
    /// MerchantDetailsRes below, which are a separate pair.
    /// </summary>
    public class FetchMerchantDetailsReq : PayLinkRequestBase { }
    public class FetchMerchantDetailsRes : PayLinkResponseBase { }
    /// <summary>
    /// These serve GenerateMerchantCashOTP; the type name keeps the Service suffix that the method
    /// name drops.
    /// </summary>
    public class GenerateMerchantCashOTPServiceReq : PayLinkRequestBase { }
    public class GenerateMerchantCashOTPServiceRes : PayLinkResponseBase { }
    public class GetMerchantInvoiceBalanceReq : PayLinkRequestBase { }
    public class GetMerchantInvoiceBalanceRes : PayLinkResponseBase { }
    public class MerchantDetailsReq : PayLinkRequestBase { }
    public class MerchantDetailsRes : PayLinkResponseBase { }
    public class NewMerchantInquiryReq : PayLinkRequestBase { }
    public class NewMerchantInquiryRes : PayLinkResponseBase { }
    /// <summary>
    /// RegisterMerchant and RegisterTerminal each have their own pair here.
    /// </summary>
    public class RegisterMerchantReq : PayLinkRequestBase { }
    public class RegisterMerchantRes : PayLinkResponseBase { }
    public class RegisterTerminalReq : PayLinkRequestBase { }
    public class RegisterTerminalRes : PayLinkResponseBase { }
}

namespace Common.Message.FinancialTransactions.Operation
{
    /// <summary>
    /// Reached by full name from FinancialTransactionsOperationService and
    /// FinancialTransactionsOperationCSVService, because the Merchant namespace declares the same
    /// names.
    /// </summary>
    public class CalculateTotalsReq : PayLinkRequestBase { }
    public class CalculateTotalsRes : PayLinkResponseBase { }
    public class CSVFileReq : PayLinkRequestBase { }
    public class CSVFileRes : PayLinkResponseBase { }
    /// <summary>
    /// CancelOrder and CancelPushOrder are separate operations with separate pairs.
    /// </summary>
    public class CancelOrderReq : PayLinkRequestBase { }
    public class CancelOrderRes : PayLinkResponseBase { }
    public class CancelPushOrderReq : PayLinkRequestBase { }
    public class CancelPushOrderRes : PayLinkResponseBase { }
    public class CheckOpenOrdersReq : PayLinkRequestBase { }
    public class CheckOpenOrdersRes : PayLinkResponseBase { }
    public class ConfirmPaymentOrderReq : PayLinkRequestBase { }
    public class ConfirmPaymentOrderRes : PayLinkResponseBase { }
    public class GetOrderStatusReq : PayLinkRequestBase { }
    public class GetOrderStatusRes : PayLinkResponseBase { }
    public class InitiateOrderReq : PayLinkRequestBase { }
    public class InitiateOrderRes : PayLinkResponseBase { }
    public class LastPushOrderReq : PayLinkRequestBase { }
    public class LastPushOrderRes : PayLinkResponseBase { }
    /// <summary>
    /// Shared by FetchOrderDetails and GetYallaOrderDetails, so both operations accept the same
    /// request and return the same response shape.
    /// </summary>
    public class OrderDetailsInqReq : PayLinkRequestBase { }
    public class OrderDetailsInqRes : PayLinkResponseBase { }
    /// <summary>
    /// These serve GetYallaCode; the response type's name ends in Respons, as declared.
    /// </summary>
    public class OrderYallaCodeRequest : PayLinkRequestBase { }
    public class OrderYallaCodeRespons : PayLinkResponseBase { }
    public class PayYallaCodeOrderReq : PayLinkRequestBase { }
    public class PayYallaCodeOrderRes : PayLinkResponseBase { }
    /// <summary>
    /// The push-order operations each take a pair from this namespace: PushPaymentOrder,
    /// PushOrderDetails, PushOrderStatus, LastPushOrder and CancelPushOrder.
    /// </summary>
    public class PushOrderDetailsReq : PayLinkRequestBase { }
    public class PushOrderDetailsRes : PayLinkResponseBase { }
    public class PushOrderStatusReq : PayLinkRequestBase { }
    public class PushOrderStatusRes : PayLinkResponseBase { }
    public class PushPaymentOrderReq : PayLinkRequestBase { }
    public class PushPaymentOrderRes : PayLinkResponseBase { }
    /// <summary>
    /// These serve ResendOrderNotification and use the Request and Response suffixes.
    /// </summary>
    public class ResendOrderNotificationRequest : PayLinkRequestBase { }
    public class ResendOrderNotificationResponse : PayLinkResponseBase { }
    /// <summary>
    /// SearchOrders and SearchOrderPayments each have their own pair.
    /// </summary>
    public class SearchOrderPaymentsReq : PayLinkRequestBase { }
    public class SearchOrderPaymentsRes : PayLinkResponseBase { }
    public class SearchOrdersReq : PayLinkRequestBase { }
    public class SearchOrdersRes : PayLinkResponseBase { }
}

namespace Common.Message.MoMoPayManagement
{
    /// <summary>
    /// The messages of MOMOPayCheckMerchantIsRegister, with the MOMOPay casing that IPayLink uses.
    /// </summary>
    public class MOMOPayCheckMerchantIsRegisterReq : PayLinkRequestBase { }
    public class MOMOPayCheckMerchantIsRegisterRes : PayLinkResponseBase { }
    /// <summary>
    /// MoMoPayDoResetPasswordReq serves MoMoPayResetPassword, whose method name drops Do.
    /// </summary>
    public class MoMoPayDoResetPasswordReq : PayLinkRequestBase { }
    public class MoMoPayDoResetPasswordRes : PayLinkResponseBase { }
    /// <summary>
    /// These serve MoMoPayRegister and are separate from AccountRegisterReq, which serves
    /// MoMoPayRegisterAccount.
    /// </summary>
    public class MoMoPayRegisterReq : PayLinkRequestBase { }
    public class MoMoPayRegisterRes : PayLinkResponseBase { }
    /// <summary>
    /// MomoPayCheckTransferStatus, MomoPayRefundTransferService and
    /// MomoPayTransferAfterDeliveryService each take one of the three Momo pairs here.
    /// </summary>
    public class MomoPayCheckTransferStatusReq : PayLinkRequestBase { }
    public class MomoPayCheckTransferStatusRes : PayLinkResponseBase { }
    public class MomoPayRefundTransferReq : PayLinkRequestBase { }
    public class MomoPayRefundTransferRes : PayLinkResponseBase { }
    public class MomoPayTransferAfterDeliveryServiceReq : PayLinkRequestBase { }
    public class MomoPayTransferAfterDeliveryServiceRes : PayLinkResponseBase { }
}

namespace Common.Message.PaylinkExchangeRateMessages
{
    /// <summary>
    /// The messages of GetCurrencies. The exchange-rate fetch pair is declared in
    /// Common.Message.CubeMessages.PayLink.
    /// </summary>
    public class GetCurrenciesReq : PayLinkRequestBase { }
    public class GetCurrenciesRes : PayLinkResponseBase { }
}

namespace Framework.PayLinkManagement.Providors.MTN.ApiModels
{
    /// <summary>
    /// These serve MTNRefundService.
    /// </summary>
    public class MTNRefundReq : PayLinkRequestBase { }
    public class MTNRefundRes : PayLinkResponseBase { }
    /// <summary>
    /// These serve MTNQrGenerator, where the type spells Mtn and the method spells MTN.
    /// </summary>
    public class MtnQrGeneratorReq : PayLinkRequestBase { }
    public class MtnQrGeneratorRes : PayLinkResponseBase { }
}
