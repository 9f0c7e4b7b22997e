/*
 * Produces a payment QR image for a merchant identified only by mobile number, with anonymous
 * callers allowed. ValidateRequest rejects a missing request, a non-positive amount or a blank
 * mobile number. BeforeExecute resolves the merchant and its digital QR terminal and writes their
 * ids into the request. CallPWMSHost reads those ids, so it depends on BeforeExecute running
 * first. It delegates QR creation to GenerateQRService, checks the stored QR order and returns the
 * code as a base64 image with its validity.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.CubeMessages.PayLink;
using SOLRANEX.DBHelper;
using SOLRANEX.Utilities;
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace Framework.Core
{
    /// <summary>
    /// Binds the generic operation to its concrete request and response types.
    /// </summary>
    public class GenerateQRWhatsApp : GenerateQRWhatsApp<GenerateQRWhatsAppReq, GenerateQRWhatsAppRes>
    {
    }

    public class GenerateQRWhatsApp<T, R> : PayLinkOperationBase<T, R>
        where T : GenerateQRWhatsAppReq, new()
        where R : GenerateQRWhatsAppRes, new()
    {
        public override bool AllowAnonymous => true;
        protected override void ValidateRequest(T requestParameter)
        {
            if (requestParameter == null)
            {
                throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest);
            }
            var amount = requestParameter.Amount;
            // Zero and negative amounts are both rejected.
            if (amount <= 0)
            {
                errors.Add(MwServerConstants.InvalidAmount);
            }
            if (string.IsNullOrWhiteSpace(requestParameter.MobileNumber))
            {
                errors.Add(MwServerConstants.InvalidMobileNumber);
            }
            // All field errors are reported together, for example errors A and B build ",A,B",
            // which is trimmed to "A,B" inside the required-fields message.
            if (errors.Any())
            {
                StringBuilder sb = new StringBuilder();
                foreach (var error in errors)
                {
                    sb.Append("," + error);
                }
                throw new SOLRANEXSystemException(string.Format(MwServerConstants.RequestFieldsRequiredError, sb.ToString().Trim(',')));
            }
        }

        protected override void BeforeExecute(T requestParameter, R responseParameter)
        {
            // If several merchants share the number, only the first returned is used.
            var merchant = MerchantDBHelper.GetMerchantByMobile(requestParameter.MobileNumber).FirstOrDefault();
            if (merchant == null)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.InvalidMobileNumber);
            }
            var terminal = TerminalDBHelper.GetMerchantDigitalQRTerminal(merchant.MerchantRefId);
            if (terminal == null)
            {
                // A merchant without a digital QR terminal is reported with the same
                // invalid-mobile code as an unknown merchant.
                throw new SOLRANEXBusinessException(MwServerConstants.InvalidMobileNumber);
            }
            requestParameter.MerchantId = merchant.MerchantId.ToString();
            requestParameter.TerminalId = terminal.TerminalId.ToString();
        }

        protected override void CallPWMSHost(T requestParameter, R responseParameter)
        {
            // The request amount is treated as piasters and converted with the currency's
            // decimal-fraction count before being passed to the QR service.
            var currencyCodeLength = CurrencyManagement.GetDecimalFraction(requestParameter.CurrencyId);
            decimal amount = requestParameter.Amount;
            var qrService = new GenerateQRService { AllowAnonymous = true };

            var res = qrService.ExecuteOperation(new GenerateQRReq
            {
                Amount = AmountConverter.ConvertFromPiaster(amount, currencyCodeLength),
                MerchantId = requestParameter.MerchantId,
                TerminalId = requestParameter.TerminalId,
                MerchantReference = requestParameter.MerchantReference,
                DateTimeLocalTrxn = DateTime.Now.ToString("yyyyMMddHHmmssffffff"),
                mVisaQR = false,
                TahweelQR = true
            });
            // A failed QR call sets Success to false and returns without throwing, leaving the
            // image and ids unset.
            if (!res.Success)
            {
                responseParameter.Success = false;
                return;
            }
            var qrOrder = QROrderDBHelper.GetQROrder(res.TxnId);
            // The order must exist and carry a PWMS transaction id; otherwise a business exception
            // is thrown even though the QR call succeeded.
            if (qrOrder == null || !qrOrder.PWMSTxnId.HasValue)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.InvalidTxnId);
            }
            var renderer = CodeDescriptor.Init(res.ISOQR);
            // The image is added only when a renderer is created and encoding succeeds; if not,
            // QRImage stays unset but Success is still set to true below.
            if (renderer != null && renderer.TryEncode())
            {
                var stream = new MemoryStream();
                renderer.Render(stream);
                responseParameter.QRImage = Convert.ToBase64String(stream.ToArray());
            }
            responseParameter.Success = true;
            responseParameter.Message = res.Message;
            responseParameter.MName = res.MName;
            responseParameter.Validity = qrOrder.Validity.ToString();
            // The QR service's transaction id serves as both TxnId and SystemReference.
            responseParameter.TxnId = responseParameter.SystemReference = res.TxnId;

        }
    }
}
