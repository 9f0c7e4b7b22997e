/*
 * Sends the request's amount, merchant, terminal, reference, local time and QR flags to PWMS as a
 * GenerateQR call in English. It then stores the returned QR under a fresh transaction id and
 * answers with that id, the ISO QR and the merchant name. Only CallPWMSHost is overridden, so the
 * base runs its empty validation and pre-step before it.
 */
using System;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.CubeMessages.PayLink;
using Common.Message.IntegrationMessages.PWMS;
using SOLRANEX.DBHelper;
using SOLRANEX.HostsCommunicatorEngine;

namespace Framework.Core
{
    /// <summary>
    /// Asks the PWMS service for a QR transaction and stores its QR order, with the PWMS
    /// transaction id and validity, under a new transaction id.
    /// </summary>
    public class GenerateQRService : PayLinkOperationBase<GenerateQRReq, GenerateQRRes>
    {
        protected override void CallPWMSHost(GenerateQRReq requestParameter, GenerateQRRes responseParameter)
        {
            var qr = PWMSCommunicator.Instance.SendRequest<PWMSGenerateQRRes>(new PWMSGenerateQRReq
            {
                Amount = requestParameter.Amount,
                MerchantId = requestParameter.MerchantId,
                TerminalId = requestParameter.TerminalId,
                MerchantReference = requestParameter.MerchantReference,
                DateTimeLocalTrxn = requestParameter.DateTimeLocalTrxn,
                mVisaQR = requestParameter.mVisaQR,
                TahweelQR = requestParameter.TahweelQR
            }, PWMSCommunicatorActions.GenerateQR, CUBELang.en);
            // A null PWMS reply ends the operation with a business exception before anything is
            // stored.
            if (qr == null)
                throw new SOLRANEXBusinessException(MwServerConstants.ErrorInReadingMessageFromServer);

            var order = new QROrder
            {
                TxnId = Guid.NewGuid().ToString("N"),
                PWMSTxnId = qr.TxnId,
                MerchantId = requestParameter.MerchantId,
                TerminalId = requestParameter.TerminalId,
                Amount = requestParameter.Amount,
                MerchantReference = requestParameter.MerchantReference,
                ISOQR = qr.ISOQR,
                Validity = qr.Validity
            };
            QROrderDBHelper.SaveQROrder(order);
            responseParameter.Success = true;
            responseParameter.TxnId = order.TxnId;
            responseParameter.ISOQR = qr.ISOQR;
            // MerchantId must parse as a decimal, or decimal.Parse throws after the order has been
            // saved; an unknown merchant leaves MName null.
            responseParameter.MName = MerchantDBHelper.GetMerchantByMerchantId(decimal.Parse(requestParameter.MerchantId))?.MerchantName;
        }
    }
}
