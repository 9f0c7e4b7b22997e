/*
 * Converts an internal card transaction request into one of several gateway request objects
 * (refund, void, 3-D Secure check, ACS result, pay, authorize, capture, chip authorize or swipe
 * authorize) and maps the gateway's reply back onto the internal response.
 * ConvertToExternalRequest first normalises the request with CheckEntryMode. It then stores
 * terminal-capability and cardholder-activation strings in instance fields, sums amount, fee and
 * tip into one total, and picks a builder from the message type, processing code and request
 * flags. The chip and swipe builders read those instance fields, so the setters must run earlier
 * in the same conversion on the same adapter instance. ConvertFromExternalResponse copies status,
 * codes and 3-D Secure data back and marks the middleware action failed on errors, and
 * GenerateSMSTemplate fills an SMS model only for successful captures.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.CubeMessages;
using Common.Message.IntegrationMessages;
using Common.Message.IntegrationMessages.MPGS;
using Common.Message.IntegrationMessages.UPG;
using Framework.Manager;
using Newtonsoft.Json;
using SOLRANEX.DBHelper;
using SOLRANEX.HostsCommunicatorEngine;
using SOLRANEX.TLVParser;
using SOLRANEX.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Constants = Common.Constants;
using Transaction = Common.Message.IntegrationMessages.MPGS.Transaction;

namespace SOLRANEX.Adapters
{
    /// <summary>
    /// Adapter for one gateway on top of the HTTP adapter base; its three private fields carry
    /// values computed early in ConvertToExternalRequest into the request builders called later in
    /// the same conversion.
    /// </summary>
    public class MPGSMessagesAdapter : HTTPMessagesAdapter
    {
        #region Private Members
        /// <summary>
        /// Set by SetCapabilities from the PIN bits of TermCapa to PIN_SUPPORTED,
        /// PIN_NOT_SUPPORTED, OFFLINE_PIN_ONLY or UNKNOWN; it is not touched when TermCapa is
        /// blank.
        /// </summary>
        private string pinEntryCapability;
        /// <summary>
        /// Input-capability string from SetCapabilities, copied into posTerminal.inputCapability by
        /// MPGSEmvAuthReq and MPGSMagneticAuthReq; it is not touched when TermCapa is blank.
        /// </summary>
        private string inputCapability;
        /// <summary>
        /// Set by SetCardholderActivated from MsgReasonCode and copied into
        /// posTerminal.cardholderActivated of the chip and swipe authorize requests; it is not
        /// touched when MsgReasonCode is blank.
        /// </summary>
        private string cardholderActivated;
        #endregion

        #region CheckIfTerminalIsWithMerchant
        public override bool CheckTerminalWithMerchant(ExecuteTransactionReq transaction)
        {
            // No check is made here: every transaction is reported as matching its merchant.
            return true;
        }
        #endregion

        #region Check Entry Mode
        /// <summary>
        /// Normalises a card-present request in place according to the first two digits of its POS
        /// entry mode, then returns the same object. Web requests and requests with a blank entry
        /// mode pass through unchanged, and an unlisted mode throws. Because it runs first in
        /// ConvertToExternalRequest, the builders see a trimmed Track2Data and, for chip reads, a
        /// filled CardSequenceNr.
        /// </summary>
        private ExecuteTransactionReq CheckEntryMode(ExecuteTransactionReq transaction)
        {

            if (IsWebRequest)
            {
                // Web requests skip all entry-mode handling, so their PAN and Track2Data stay as
                // received.
                return transaction;
            }
            // A blank mode is also passed through untouched. It then reaches the card-present
            // branch of ConvertToExternalRequest, where it is padded again.
            if (string.IsNullOrWhiteSpace(transaction.POSEntryMode))
                return transaction;

            // The mode is left-padded to three characters before two are taken, so a two-digit
            // mode such as 51 becomes 051 and selects 05, while 021 selects 02.
            switch (transaction?.POSEntryMode?.PadLeft(3, '0').Substring(0, 2))
            {
                case "01": // ManualAuthorize
                    // Keyed entry has no track data to split, so the request is left as it is.
                    break;
                case "02": // MAGNETIC
                    transaction.TerminalInputCapability = "MAGNETIC_STRIPE";
                    // The PAN is the part of Track2Data before the separator, without the leading
                    // start sentinel. For ;1234=5678? the PAN is 1234 and Track2Data becomes
                    // 1234=5678. Track2Data must not be null here, or Split throws.
                    transaction.PAN = transaction.Track2Data.Split('=')[0].TrimStart(';');
                    transaction.Track2Data = transaction.Track2Data.TrimStart(';').TrimEnd('?');
                    break;
                case "80": // Magnetic Fallback
                    // Fallback reads are parsed exactly like swipes; only the reported input
                    // capability differs.
                    transaction.TerminalInputCapability = "CHIP_AND_MAGNETIC_STRIPE";
                    transaction.PAN = transaction.Track2Data.Split('=')[0].TrimStart(';');
                    transaction.Track2Data = transaction.Track2Data.TrimStart(';').TrimEnd('?');
                    break;
                case "05":
                case "07":
                    // Chip and contactless reads share this path. The raw chip data is loaded only
                    // to lift card and application details, and a null value stops the conversion
                    // with an exception.
                    transaction.TerminalInputCapability = "CHIP";
                    EMVInfoWrapper emvWrapper = new EMVInfoPlainWrapper();
                    if (transaction.ICCardSystemRelatedData == null)
                        throw new SOLRANEXSystemException("IC Card System Related Data Is empty");
                    emvWrapper.LoadData(transaction.ICCardSystemRelatedData);
                    transaction.CardHolderName = emvWrapper.CardHolderName;
                    transaction.ApplicationID = emvWrapper.ApplicationID;
                    transaction.ApplicationName = emvWrapper.ApplicationName;
                    transaction.ApplicationLabel = emvWrapper.ApplicationLabel;
                    transaction.SignatureRequired = emvWrapper.SignatureRequired;
                    // A sequence number found in the chip data wins and is left-padded to three
                    // digits, so 1 becomes 001. Otherwise any existing value is kept, and the
                    // configured default is used when it is still blank.
                    if (!string.IsNullOrWhiteSpace(emvWrapper.CardSeqNum))
                    {
                        transaction.CardSequenceNr = emvWrapper.CardSeqNum;
                        transaction.CardSequenceNr = transaction.CardSequenceNr.PadLeft(3, '0');
                    }
                    if (string.IsNullOrWhiteSpace(transaction.CardSequenceNr))
                    {
                        transaction.CardSequenceNr = Constants.MiGSConstants.CardSeqNumDefault;
                    }
                    transaction.PAN = transaction.Track2Data.Split('=')[0].TrimStart(';');
                    // The format call yields just the trimmed text, the same result as the swipe
                    // branches produce.
                    transaction.Track2Data = string.Format("{0}",
                    transaction.Track2Data.TrimStart(';').TrimEnd('?'));
                    break;
                default:
                    // Any other entry mode stops the conversion here; ConvertToExternalRequest
                    // logs the exception and rethrows it.
                    throw new SOLRANEXSystemException("Unkown POS Entry Mode" + transaction.POSEntryMode);

            }
            return transaction;
        }
        #endregion

        /// <summary>
        /// Decodes TermCapa into bits and derives the PIN and input capability strings kept in
        /// fields for the card-present builders. BitArray numbers bits from the least significant
        /// bit of the first byte. So index 7 is mask 0x80 of byte 0, indexes 6 and 5 are 0x40 and
        /// 0x20, and indexes 14 and 12 are 0x40 and 0x10 of byte 1. TermCapa must decode to at
        /// least two bytes, or Get(12) and Get(14) throw ArgumentOutOfRangeException.
        /// </summary>
        public void SetCapabilities(ExecuteTransactionReq request)
        {
            var value = HexConverter.StringToByteArray(request.TermCapa);
            BitArray bit = new BitArray(value);

            bool numOffline, offline, onlinePinCapability, offlinePinCapability;

            var magneticStripeCapability = bit.Get(7);
            numOffline = bit.Get(6);
            offline = bit.Get(5);
            onlinePinCapability = bit.Get(14);
            offlinePinCapability = bit.Get(12);

            // A second byte of F8 sets both 0x40 and 0x10, giving PIN_SUPPORTED. A second byte of
            // 10 sets only 0x10, giving OFFLINE_PIN_ONLY. Online PIN without offline PIN falls
            // through to UNKNOWN.
            if (onlinePinCapability && offlinePinCapability)
            {
                pinEntryCapability = "PIN_SUPPORTED";
            }
            else if (!offlinePinCapability && !onlinePinCapability)
            {
                pinEntryCapability = "PIN_NOT_SUPPORTED";
            }
            else if (!onlinePinCapability && offlinePinCapability)
            {
                pinEntryCapability = "OFFLINE_PIN_ONLY";
            }
            else
            {
                pinEntryCapability = "UNKNOWN";
            }

            // A contactless entry mode overrides all bit checks. POSEntryMode must be non-null
            // here, since it is padded without a null check.
            if (request.POSEntryMode.PadLeft(3, '0').Substring(0, 2) == "07")
            {
                inputCapability = "CONTACTLESS_CHIP";
            }
            else if (numOffline && offline && magneticStripeCapability)
            {
                inputCapability = "CHIP_AND_KEY_ENTRY_AND_MAGNETIC_STRIPE";
            }
            else if (offline && !numOffline && !magneticStripeCapability)
            {
                inputCapability = "CHIP";
            }
            else if (offline && numOffline && !magneticStripeCapability)
            {
                inputCapability = "CHIP_AND_MAGNETIC_STRIPE";
            }
            else if (!offline && !numOffline && magneticStripeCapability)
            {
                inputCapability = "KEY_ENTRY";
            }
            else if (!offline && numOffline && magneticStripeCapability)
            {
                inputCapability = "KEY_ENTRY_AND_MAGNETIC_STRIPE";
            }
            else if (!offline && numOffline && !magneticStripeCapability)
            {
                inputCapability = "MAGNETIC_STRIPE";
            }
            else
            {
                inputCapability = "UNKNOWN";
            }
        }

        #region Convert Internal Request to External Request
        /// <summary>
        /// Builds the gateway request for one internal request. Normalisation and the capability
        /// and cardholder fields are computed first because the card-present builders read them.
        /// The total amount is computed once and passed as text to whichever builder is chosen. Any
        /// exception is logged and rethrown unchanged.
        /// </summary>
        public override ExternalRequestBase ConvertToExternalRequest(ExecuteTransactionReq internalRequest, Constants.MessageFormat format)
        {
            try
            {
                // After this call request and internalRequest refer to the same object, because
                // CheckEntryMode returns its argument.
                ExecuteTransactionReq request = CheckEntryMode(internalRequest);

                // Capability and cardholder fields are only recomputed when their source values
                // are present in this request.
                if (!string.IsNullOrWhiteSpace(request.TermCapa))
                {
                    SetCapabilities(request);
                }
                if (!string.IsNullOrWhiteSpace(request.MsgReasonCode))
                {
                    SetCardholderActivated(request.MsgReasonCode);
                }
                var amountWithFeeOrTip = string.Empty;
                // An empty amount leaves amountWithFeeOrTip as the empty string, which builders
                // pass on as is. The refund builder needs a non-empty amount, since
                // Convert.ToDecimal throws FormatException on an empty string.
                if (!string.IsNullOrWhiteSpace(request.AmountTrxn))
                {
                    // An unparsable amount counts as 0. Fee and tip are added only when they parse
                    // and are positive, so amount 1000, fee 50 and an empty tip give 1050 before
                    // currency conversion.
                    decimal.TryParse(request.AmountTrxn, out var amount);

                    if (decimal.TryParse(request.FeeAmount, out var fees) && fees > 0)
                        amount += fees;

                    if (decimal.TryParse(request.TipAmount, out var tip) && tip > 0)
                        amount += tip;

                    // Conversion is applied only to a positive total. The currency code must exist
                    // in the cached currency list, because the lookup result is dereferenced
                    // directly and a missing entry throws NullReferenceException.
                    if (amount > 0)
                    {
                        var decimalPlace = CacheManager.Instance.CurrencyList.FirstOrDefault(s => s.Id == Convert.ToInt32(internalRequest.CurrencyCodeTrxn))
                                        .DecimalPlace;
                        amount = AmountConverter.ConvertFromPiaster(amount, decimalPlace);
                    }

                    // The total is passed through RoundUp(2) and turned into the string that every
                    // builder receives as totalAmount.
                    amountWithFeeOrTip = amount.RoundUp(2).ToString();
                }
                // Order matters here. Refunds and voids are recognised from message type and
                // processing code before any 3-D Secure or web flag is consulted, so a web refund
                // still produces a refund request.
                if (request.MessageTypeID == Constants.MessageTypeConstants.MT0200 && request.ProcessingCode == Constants.ProcessingCodeConstants.PC200000)
                {
                    return MPGSRefundReq(request, amountWithFeeOrTip);
                }
                else if (request.MessageTypeID == Constants.MessageTypeConstants.MT0200 && (request.ProcessingCode == Constants.ProcessingCodeConstants.PC020000 || request.ProcessingCode == Constants.ProcessingCodeConstants.PC200300))
                {
                    return MPGSVoidReq(request, amountWithFeeOrTip);
                }
                else if (IsCheck3DS)
                {
                    return MPGSCheck3DSReq(request, amountWithFeeOrTip);
                }
                else if (IsProcess3DS)
                {
                    return MPGSProcessACSReq(request, amountWithFeeOrTip);
                }
                else if (IsWebRequest)
                {
                    if (!MerchantChannel.IsAuthCaptureMPGS)
                    {
                        return MPGSManualPay(request, amountWithFeeOrTip);
                    }
                    else if (request.MessageTypeID == Constants.MessageTypeConstants.MT0200 && request.ProcessingCode == Constants.ProcessingCodeConstants.PC200200)
                    {
                        return MPGSManualCapture(request, amountWithFeeOrTip);
                    }
                    else
                    {
                        return MPGSManualAuthorize(request, amountWithFeeOrTip);
                    }
                }
                else
                {
                    // Card-present path, chosen by the original entry mode. Channels without
                    // separate authorize and capture always pay. Otherwise keyed entry authorizes
                    // like a web card, chip and contactless use MPGSEmvAuthReq, and swipe or
                    // fallback use MPGSMagneticAuthReq.
                    var entryMode = internalRequest.POSEntryMode.PadLeft(3, '0').Substring(0, 2);
                    if (!MerchantChannel.IsAuthCaptureMPGS)
                    {
                        return MPGSManualPay(request, amountWithFeeOrTip);
                    }
                    else if (entryMode == "01")
                    {
                        return MPGSManualAuthorize(request, amountWithFeeOrTip);
                    }
                    else if (entryMode == "05" || entryMode == "07")
                    {
                        return MPGSEmvAuthReq(request, amountWithFeeOrTip);
                    }
                    else if (entryMode == "02" || entryMode == "80")
                    {
                        return MPGSMagneticAuthReq(request, amountWithFeeOrTip);
                    }
                    else
                    {
                        // Reached mainly for a blank entry mode that CheckEntryMode passed
                        // through: an empty mode pads to 000, gives 00 and lands here.
                        throw new SOLRANEXException("POSEntryMode is not supported with MPGS");
                    }
                }
            }
            catch (Exception ex)
            {
                LogException(ex);
                // The bare throw keeps the original stack trace for callers after logging.
                throw;
            }

        }

        /// <summary>
        /// Maps the numeric message reason code to the cardholder-activated value stored in the
        /// field. A non-numeric code parses as 0. If no case matches and the field is still empty,
        /// the conversion is stopped with an exception.
        /// </summary>
        private void SetCardholderActivated(string requestMsgReasonCode)
        {
            int.TryParse(requestMsgReasonCode, out var msgCode);
            switch (msgCode)
            {
                case (int)MsgReasonCode.UnattendedPINLessTerminal:
                    cardholderActivated = "NOT_CARDHOLDER_ACTIVATED";
                    break;
                case (int)MsgReasonCode.UnattendedPINTerminal:
                    cardholderActivated = "AUTOMATED_DISPENSING_MACHINE_WITH_PIN";
                    break;
                case (int)MsgReasonCode.ECommerce:
                    cardholderActivated = "ELECTRONIC_COMMERCE";
                    break;
                case (int)MsgReasonCode.InFlightMobile:
                    cardholderActivated = "IN_FLIGHT_COMMERCE";
                    break;
                case (int)MsgReasonCode.LimitedAmountTerminal:
                    cardholderActivated = "LIMITED_AMOUNT_TERMINAL";
                    break;
                case (int)MsgReasonCode.NetworkTransactionFundingCredit:
                    cardholderActivated = "NOT_CARDHOLDER_ACTIVATED";
                    break;
                case (int)MsgReasonCode.Vending:
                    cardholderActivated = "SELF_SERVICE_TERMINAL";
                    break;
                case (int)MsgReasonCode.ContactlessTransitAggregated:
                    cardholderActivated = "TRANSPONDER_TRANSACTION";
                    break;
            }
            if (string.IsNullOrEmpty(cardholderActivated))
            {
                throw new SOLRANEXSystemException("Card holder Activated is not matched with MsgResCode");
            }
        }
        #endregion
        #region MPGSRefundReq
        /// <summary>
        /// Refund request carrying only operation, amount and currency. totalAmount must parse as a
        /// decimal. The default currency set here is replaced by the cached entry's Describtion
        /// text when the transaction's currency code is found.
        /// </summary>
        private MPGSRefundReq MPGSRefundReq(ExecuteTransactionReq request, string totalAmount)
        {
            MPGSRefundReq externalRequest = new MPGSRefundReq()
            {
                apiOperation = Common.Constants.MPGSConstants.OperationRefund,
                transaction = new RefundTransaction()
                {
                    currency = Common.Constants.MPGSConstants.Currency,
                    amount = Convert.ToDecimal(totalAmount)
                }
            };

            // Convert.ToInt16 throws on non-numeric text or a value outside the Int16 range. From
            // here that exception is logged and rethrown by ConvertToExternalRequest.
            var currencyCodeTrxn = Convert.ToInt16(request.CurrencyCodeTrxn);
            var currency = CacheManager.Instance.CurrencyList.FirstOrDefault(s => s.Id == currencyCodeTrxn);
            if (currency != null) externalRequest.transaction.currency = currency.Describtion;
            return externalRequest;
        }
        #endregion

        #region MPGSVoidReq
        /// <summary>
        /// Void request that references the earlier gateway transaction by TargetTransactionId; no
        /// amount is sent, so totalAmount has no effect.
        /// </summary>
        private MPGSVoidReq MPGSVoidReq(ExecuteTransactionReq request, string totalAmount)
        {
            MPGSVoidReq externalRequest = new MPGSVoidReq()
            {
                apiOperation = Constants.MPGSConstants.OperationVoid,
                transaction = new TransactionVoidReq()
                {
                    targetTransactionId = request.TargetTransactionId,
                }
            };
            return externalRequest;
        }
        #endregion

        #region MPGSCheck3DSReq
        /// <summary>
        /// Builds the 3-D Secure check request from card number, expiry, session and device data.
        /// DateExpiration is read as year then month, so 2612 gives year 26 and month 12. It needs
        /// at least four characters or Substring throws.
        /// </summary>
        private MPGS3DSCheckSReq MPGSCheck3DSReq(ExecuteTransactionReq request, string totalAmount)
        {
            MPGS3DSCheckSReq externalRequest = new MPGS3DSCheckSReq()
            {
                device = new Device()
                {
                    ipAddress = request.EComIp,
                    browserDetails = new BrowserDetails(),
                },
                ThreeDSecure = new ThreeDSecure()
                {
                    authenticationRedirect = new AuthenticationRedirect()
                    {
                        pageGenerationMode = Constants.MPGSConstants.PageGenerationMode,
                        responseUrl = request.ResponseUrl
                    }
                },
                order = new DSorder()
                {
                    amount = totalAmount,
                    currency = Common.Constants.MPGSConstants.Currency,
                },
                sourceOfFunds = new sourceOfFunds()
                {
                    provided = new provided()
                    {
                        card = new card()
                        {
                            number = request.PAN,
                            expiry = new expiry()
                            {
                                month = request.DateExpiration.Substring(2, 2),
                                year = request.DateExpiration.Substring(0, 2)
                            }
                        }
                    }
                },
                session = new DSSession()
                {
                    id = request.SessionId,
                }
            };

            var currencyCodeTrxn = Convert.ToInt16(request.CurrencyCodeTrxn);
            var currency = CacheManager.Instance.CurrencyList.FirstOrDefault(s => s.Id == currencyCodeTrxn);
            if (currency != null) externalRequest.order.currency = currency.Describtion;
            // Browser details come from the device fingerprint JSON when one is supplied, and from
            // the current HTTP request otherwise.
            if (!string.IsNullOrWhiteSpace(request.DeviceFingerPrint))
            {
                try
                {
                    // The fingerprint must be a flat JSON object of string values. Each known key
                    // fills one field, and absent keys leave their fields unset.
                    var jsonString = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<String, string>>(request.DeviceFingerPrint);
                    if (jsonString.ContainsKey("browserName"))
                        externalRequest.device.browser = jsonString["browserName"];
                    if (jsonString.ContainsKey("scrColorDepth"))
                        externalRequest.device.browserDetails.colorDepth = jsonString["scrColorDepth"];
                    if (jsonString.ContainsKey("javaEnabled"))
                        externalRequest.device.browserDetails.javaEnabled = Convert.ToBoolean(jsonString["javaEnabled"]);
                    if (jsonString.ContainsKey("browserLanguage"))
                    {
                        var lang = jsonString["browserLanguage"];
                        // Only the primary language subtag is sent, so en-US becomes en.
                        externalRequest.device.browserDetails.language = lang.Split('-')[0];
                    }
                    if (jsonString.ContainsKey("sizeScreenH"))
                        externalRequest.device.browserDetails.screenHeight = jsonString["sizeScreenH"];
                    if (jsonString.ContainsKey("sizeScreenW"))
                        externalRequest.device.browserDetails.screenWidth = jsonString["sizeScreenW"];
                    if (jsonString.ContainsKey("timezone"))
                        externalRequest.device.browserDetails.timeZone = jsonString["timezone"];
                    if (jsonString.ContainsKey("browserAcceptHeader"))
                        externalRequest.device.browserDetails.acceptHeaders = jsonString["browserAcceptHeader"];
                }
                catch (Exception ex)
                {
                    // Malformed fingerprint JSON, or a javaEnabled value that is not a boolean, is
                    // logged and ignored. Fields filled before the failure are kept and the
                    // request is still returned.
                    LogManager.LogException(ex, 0, null);
                }
            }
            else
            {
                // This branch needs a live ASP.NET request. HttpContext.Current is null outside
                // one, and the resulting exception is not caught here; it reaches
                // ConvertToExternalRequest.
                var browserCap = System.Web.HttpContext.Current.Request.Browser;
                externalRequest.device.browser = browserCap.Browser.ToString();
                externalRequest.device.browserDetails.colorDepth = browserCap.ScreenBitDepth.ToString();
                // javaEnabled is filled from the JavaScript capability flag, and the language is
                // fixed to en in this branch.
                externalRequest.device.browserDetails.javaEnabled = browserCap.JavaScript;
                externalRequest.device.browserDetails.language = "en";
                externalRequest.device.browserDetails.screenHeight = browserCap.ScreenPixelsHeight.ToString();
                externalRequest.device.browserDetails.screenWidth = browserCap.ScreenPixelsWidth.ToString();
                // Sends the server's standard UTC offset in whole hours with the sign flipped, so
                // UTC+2 gives -2. Daylight saving and minute parts are not included.
                externalRequest.device.browserDetails.timeZone = (TimeZoneInfo.Local.BaseUtcOffset.Hours * -1).ToString();
                externalRequest.device.browserDetails.acceptHeaders = browserCap.PreferredRenderingMime;
            }
            return externalRequest;
        }
        #endregion

        #region MPGSProcessACSReq
        /// <summary>
        /// ACS result request carrying only the PaRes value; the amount argument is not used.
        /// </summary>
        private MPGS3DSProcessACSReq MPGSProcessACSReq(ExecuteTransactionReq request, string totalAmount)
        {
            MPGS3DSProcessACSReq externalRequest = new MPGS3DSProcessACSReq()
            {
                _3DSecure = new _3DSecureACS()
                {
                    paRes = request.PaRes,
                }

            };
            return externalRequest;
        }
        #endregion

        #region MPGSManualPayReq
        /// <summary>
        /// Builds the single-step pay request used whenever the merchant channel does not use
        /// separate authorize and capture. Web requests send the security code and the internet
        /// source. Card-present requests send the sequence number and track 2 instead.
        /// </summary>
        private MPGSManualPayReq MPGSManualPay(ExecuteTransactionReq request, string totalAmount)
        {
            MPGSManualPayReq externalRequest = new MPGSManualPayReq()
            {
                apiOperation = Common.Constants.MPGSConstants.OperationPAY,
                order = new MPGSPayOrder()
                {
                    amount = totalAmount,
                },
                sourceOfFunds = new MPGSManualPaySourceOfFunds()
                {
                    type = Constants.MPGSConstants.SourceOfFundType,
                    provided = new MPGSManualPayProvided()
                    {
                        card = new Card()
                        {
                            number = request.PAN,
                            securityCode = IsWebRequest ? request.cvv2 : null,
                            expiry = new MPGReqExpiry()
                            {
                                month = request.DateExpiration.Substring(2, 2),
                                year = request.DateExpiration.Substring(0, 2)
                            },
                            sequenceNumber = !IsWebRequest ? request.CardSequenceNr : null,
                            track2 = !IsWebRequest ? request.Track2Data : null,
                        }
                    }
                },

                transaction = new MPGSPayTransaction()
                {
                    source = IsWebRequest ? Constants.MPGSConstants.TransactionSourceInternet : Constants.MPGSConstants.TransactionSource
                }
            };
            // Sub-merchant details are added only when AdditionalData is an MPGSConfigurations
            // with IsSubMerchant true. The state and country lookups read MerchantChannel without
            // a null check, so it must be set here. Unknown ids leave city or country null.
            if (AdditionalData != null && (AdditionalData is MPGSConfigurations) && ((MPGSConfigurations)AdditionalData).IsSubMerchant == true)
            {
                externalRequest.order.subMerchant = new MPGSOrderSubMerchant
                {
                    bankIndustryCode = MerchantChannel?.CategoryCodeId.ToString(),
                    identifier = MerchantChannel?.MerchantAcqIdForSupportServices.ToString(),
                    phone = TransactionMerchant?.ContactPersonPhone,
                    registeredName = MerchantChannel?.MerchantName,
                    tradingName = MerchantChannel?.MerchantName,
                    address = new MPGSOrderSubMerchantAddress
                    {
                        city = CacheManager.Instance.StateList.FirstOrDefault(x => x.Id == MerchantChannel.StateId)?.Name,
                        company = MerchantChannel?.MerchantName,
                        country = CacheManager.Instance.CountryList.FirstOrDefault(x => x.Id == MerchantChannel.CountryId)?.Iso,
                        street = MerchantChannel?.Address1
                    }
                };
            }
            var inventoryTerminal = InventoryTerminalDBHelper.GetInventoryTerminalByNodeId(TransactionTerminal.NodeId);

            // When 3-D Secure is enforced for a web channel, an authentication block is always
            // attached. Each sub-block is added only when its own source value is present, so the
            // request may carry any subset of them.
            if (IsWebRequest && MerchantChannel.Enforce3DSecure)
            {
                externalRequest.authentication = new MPGSAuthentication();
                if (!string.IsNullOrWhiteSpace(request.vpc_VerToken))
                {
                    externalRequest.authentication._3ds = new MPGS3DSecure()
                    {
                        transactionId = request.vpc_3DSXID,
                        acsEci = request.vpc_3DSECI,
                        authenticationToken = request.vpc_VerToken
                    };
                }
                if (!string.IsNullOrWhiteSpace(request.vpc_3DSenrolled))
                {
                    externalRequest.authentication._3ds1 = new MPGS3DSecure1()
                    {
                        veResEnrolled = request.vpc_3DSenrolled,
                        paResStatus = request.vpc_3DSstatus
                    };
                }
                if (!string.IsNullOrWhiteSpace(request.vpc_specificationVersion))
                {
                    externalRequest.authentication._3ds2 = new MPGS3DSecure2()
                    {
                        protocolVersion = request.vpc_specificationVersion,
                        transactionStatus = request.vpc_3DSstatus
                    };
                }
            }

            // A MOTO flag of 1 switches the source to the MOTO constant and removes the security
            // code, overriding the choice made in the initializer.
            if (!string.IsNullOrWhiteSpace(request.MotoFlag) && request.MotoFlag == "1")
            {
                externalRequest.transaction.source = MPGSConstants.TransactionSourceMoto;

                externalRequest.sourceOfFunds.provided.card.securityCode = null;
            }
            // order.currency is set only when the cached currency is found; otherwise it stays
            // unset in this request type.
            var currencyCodeTrxn = Convert.ToInt16(request.CurrencyCodeTrxn);
            var currency = CacheManager.Instance.CurrencyList.FirstOrDefault(s => s.Id == currencyCodeTrxn);
            if (currency != null) externalRequest.order.currency = currency.Describtion;
            return externalRequest;
        }
        #endregion
        #region MPGSAuthorizeReq
        /// <summary>
        /// Builds the authorize request for web cards and keyed card-present entry. Unlike
        /// MPGSManualPay, the security code is always sent. PIN data is attached at the end when
        /// both pin block and key serial number are present.
        /// </summary>
        private MPGSManualAuthReq MPGSManualAuthorize(ExecuteTransactionReq request, string totalAmount)
        {
            MPGSManualAuthReq externalRequest = new MPGSManualAuthReq()
            {
                apiOperation = Common.Constants.MPGSConstants.OperationAUTHORIZE,
                order = new mAuthOrder()
                {
                    amount = totalAmount,
                },
                sourceOfFunds = new mAuthSourceOfFunds()
                {
                    provided = new mAuthProvided()
                    {
                        card = new mAuthCard()
                        {
                            expiry = new mAuthExpiry()
                            {
                                month = request.DateExpiration.Substring(2, 2),
                                year = request.DateExpiration.Substring(0, 2)
                            },
                            number = request.PAN,
                            securityCode = Convert.ToString(request.cvv2),
                        }
                    },
                    type = "CARD"
                },
                transaction = new mAuthTransaction()
                {
                    source = IsWebRequest ? Constants.MPGSConstants.TransactionSourceInternet : Constants.MPGSConstants.TransactionSource
                }
            };
            // Same sub-merchant rule as in MPGSManualPay: added only for an MPGSConfigurations
            // with IsSubMerchant true, with MerchantChannel required.
            if (AdditionalData != null && (AdditionalData is MPGSConfigurations) && ((MPGSConfigurations)AdditionalData).IsSubMerchant == true)
            {
                externalRequest.order.subMerchant = new MPGSOrderSubMerchant
                {
                    bankIndustryCode = MerchantChannel?.CategoryCodeId.ToString(),
                    identifier = MerchantChannel?.MerchantAcqIdForSupportServices.ToString(),
                    phone = TransactionMerchant?.ContactPersonPhone,
                    registeredName = MerchantChannel?.MerchantName,
                    tradingName = MerchantChannel?.MerchantName,
                    address = new MPGSOrderSubMerchantAddress
                    {
                        city = CacheManager.Instance.StateList.FirstOrDefault(x => x.Id == MerchantChannel.StateId)?.Name,
                        company = MerchantChannel?.MerchantName,
                        country = CacheManager.Instance.CountryList.FirstOrDefault(x => x.Id == MerchantChannel.CountryId)?.Iso,
                        street = MerchantChannel?.Address1
                    }
                };
            }
            // Unlike MPGSManualPay, authentication is attached only when a verification token
            // exists. All three 3-D Secure blocks are then sent together, even if their source
            // values are blank.
            if (IsWebRequest && MerchantChannel.Enforce3DSecure)
            {
                if (!string.IsNullOrWhiteSpace(request.vpc_VerToken))
                {
                    externalRequest.authentication = new MPGSAuthentication()
                    {
                        _3ds = new MPGS3DSecure()
                        {

                            transactionId = request.vpc_3DSXID,
                            acsEci = request.vpc_3DSECI,
                            authenticationToken = request.vpc_VerToken,

                        },

                        _3ds1 = new MPGS3DSecure1()
                        {
                            veResEnrolled = request.vpc_3DSenrolled,
                            paResStatus = request.vpc_3DSstatus
                        },
                        _3ds2 = new MPGS3DSecure2()
                        {
                            protocolVersion = request.vpc_specificationVersion,
                            transactionStatus = request.vpc_3DSstatus
                        }


                    };
                }
            }

            var currencyCodeTrxn = Convert.ToInt16(request.CurrencyCodeTrxn);
            var currency = CacheManager.Instance.CurrencyList.FirstOrDefault(s => s.Id == currencyCodeTrxn);
            if (currency != null) externalRequest.order.currency = currency.Describtion;

            // PIN rule shared by the three authorize builders. Neither value present returns the
            // request without PIN, and both present attaches them. Only one present throws, which
            // ConvertToExternalRequest logs and rethrows.
            if (string.IsNullOrWhiteSpace(request.PinBlock) && string.IsNullOrWhiteSpace(request.KeySerialNumber))
                return externalRequest;
            else
            {
                if (!string.IsNullOrWhiteSpace(request.PinBlock) && !string.IsNullOrWhiteSpace(request.KeySerialNumber))
                {
                    externalRequest.sourceOfFunds.provided.card.pin = new SourceOfFundsProvidedCardPin()
                    {
                        encryptionState = "VALID",
                        keySerialNumber = request.KeySerialNumber,
                        payload = request.PinBlock,
                    };
                }
                else
                {
                    throw new Exception("An error occurred while validation PIN Block");
                }
            }
            return externalRequest;
        }
        #endregion
        #region MPGSCaptureReq
        /// <summary>
        /// Capture request carrying only amount and currency, with no card data.
        /// </summary>
        private MPGSCaptureReq MPGSManualCapture(ExecuteTransactionReq request, string totalAmount)
        {
            var externalRequest = new MPGSCaptureReq()
            {
                apiOperation = Common.Constants.MPGSConstants.OperationCAPTURE,
                transaction = new transaction()
                {
                    amount = totalAmount,
                }
            };
            var currencyCodeTrxn = Convert.ToInt16(request.CurrencyCodeTrxn);
            var currency = CacheManager.Instance.CurrencyList.FirstOrDefault(s => s.Id == currencyCodeTrxn);
            if (currency != null) externalRequest.transaction.currency = currency.Describtion;
            return externalRequest;
        }
        #endregion

        /// <summary>
        /// Builds the chip or contactless authorize request. It reads inputCapability and
        /// cardholderActivated, so SetCapabilities and SetCardholderActivated must already have run
        /// for this request when TermCapa and MsgReasonCode are present. Track2Data is expected to
        /// be trimmed already by CheckEntryMode.
        /// </summary>
        public MPGSEmvAuthReq MPGSEmvAuthReq(ExecuteTransactionReq request, string totalAmount)
        {
            var currencyCodeTrxn = Convert.ToInt16(request.CurrencyCodeTrxn);
            var currency = CacheManager.Instance.CurrencyList.FirstOrDefault(s => s.Id == currencyCodeTrxn);
            // A missing inventory terminal leaves the serial number null. Otherwise the serial is
            // cut to 16 characters, so a 20-character serial keeps only its first 16.
            var inventoryTerminal = InventoryTerminalDBHelper.GetInventoryTerminalByNodeId(TransactionTerminal.NodeId);

            // Currency falls back to the configured default when the code is not cached, unlike
            // the web builders, which leave it unset.
            MPGSEmvAuthReq externalRequest = new MPGSEmvAuthReq()
            {
                apiOperation = Common.Constants.MPGSConstants.OperationAUTHORIZE,
                transaction = new Transaction()
                {
                    source = Constants.MPGSConstants.TransactionSource
                },
                order = new Order()
                {
                    currency = currency != null ? currency.Describtion : Common.Constants.MPGSConstants.Currency,
                    amount = totalAmount
                },
                posTerminal = new PosTerminal()
                {
                    inputCapability = inputCapability,
                    panEntryMode = getPanEntryFormPosEntry(request.POSEntryMode),
                    location = MPGSConstants.posTerminalLocationON,
                    lane = Common.Constants.MPGSConstants.posTerminalLane,
                    attended = Common.Constants.MPGSConstants.posTerminalAttened,
                    serialNumber = inventoryTerminal != null ? inventoryTerminal.SerialNumber.Length > 16 ? inventoryTerminal.SerialNumber.Substring(0, 16) : inventoryTerminal.SerialNumber : null,
                    onlineReasonCode = Constants.MPGSConstants.onlineReasonCode,
                    cardPresenceCapability = Constants.MPGSConstants.cardPresenceCapability,
                    cardholderActivated = cardholderActivated,
                },
                sourceOfFunds = new SourceOfFunds()
                {
                    type = Constants.MPGSConstants.SourceOfFundType,
                    provided = new Provided()
                    {
                        card = new CardEmv()
                        {
                            number = request.Track2Data.Split('=')[0].TrimStart(';'),
                            expiry = new Expiry()
                            {
                                month = request.DateExpiration.Substring(2, 2),
                                year = request.DateExpiration.Substring(0, 2)
                            },
                            sequenceNumber = request.CardSequenceNr,
                            track2 = request.Track2Data,

                        }
                    }
                },
            };
            // Same sub-merchant rule as the other builders: added only for an MPGSConfigurations
            // with IsSubMerchant true.
            if (AdditionalData != null && (AdditionalData is MPGSConfigurations) && ((MPGSConfigurations)AdditionalData).IsSubMerchant == true)
            {
                externalRequest.order.subMerchant = new MPGSOrderSubMerchant
                {
                    bankIndustryCode = MerchantChannel?.CategoryCodeId.ToString(),
                    identifier = MerchantChannel?.MerchantAcqIdForSupportServices.ToString(),
                    phone = TransactionMerchant?.ContactPersonPhone,
                    registeredName = MerchantChannel?.MerchantName,
                    tradingName = MerchantChannel?.MerchantName,
                    address = new MPGSOrderSubMerchantAddress
                    {
                        city = CacheManager.Instance.StateList.FirstOrDefault(x => x.Id == MerchantChannel.StateId)?.Name,
                        company = MerchantChannel?.MerchantName,
                        country = CacheManager.Instance.CountryList.FirstOrDefault(x => x.Id == MerchantChannel.CountryId)?.Iso,
                        street = MerchantChannel?.Address1
                    }
                };
            }
            // EMV tags are copied from the raw chip data; ParseEmv throws when
            // ICCardSystemRelatedData is null.
            externalRequest.sourceOfFunds.provided.card.emvRequest = ParseEmv(request.ICCardSystemRelatedData);

            // The sequence number from tag 5F34 replaces the one set in the initializer, padded to
            // three digits, so 1 becomes 001. Without that tag, the request value is padded
            // instead and must not be null.
            if (externalRequest.sourceOfFunds.provided.card.emvRequest.Emv5F34 != null)
            {
                externalRequest.sourceOfFunds.provided.card.sequenceNumber = externalRequest.sourceOfFunds.provided.card.emvRequest.Emv5F34.PadLeft(3, '0');
            }
            else
            {
                externalRequest.sourceOfFunds.provided.card.sequenceNumber = request.CardSequenceNr.PadLeft(3, '0');
            }
            // Same PIN rule as MPGSManualAuthorize: none, both, or an exception when only one is
            // present.
            if (string.IsNullOrWhiteSpace(request.PinBlock) && string.IsNullOrWhiteSpace(request.KeySerialNumber))
                return externalRequest;
            else
            {
                if (!string.IsNullOrWhiteSpace(request.PinBlock) && !string.IsNullOrWhiteSpace(request.KeySerialNumber))
                {
                    externalRequest.sourceOfFunds.provided.card.pin = new SourceOfFundsProvidedCardPin()
                    {
                        encryptionState = "VALID",
                        keySerialNumber = request.KeySerialNumber,
                        payload = request.PinBlock,
                    };
                }
                else
                {
                    throw new Exception("An error occurred while validation PIN Block");
                }
            }

            return externalRequest;
        }

        /// <summary>
        /// Builds the swipe or fallback authorize request. The PAN comes from Track2Data, there is
        /// no sequence number or EMV data, and the location is fixed to off premises. Like
        /// MPGSEmvAuthReq, it reads the capability and cardholder fields set earlier in the
        /// conversion.
        /// </summary>
        public MPGSMagneticAuthReq MPGSMagneticAuthReq(ExecuteTransactionReq request, string totalAmount)
        {
            var currencyCodeTrxn = Convert.ToInt16(request.CurrencyCodeTrxn);
            var currency = CacheManager.Instance.CurrencyList.FirstOrDefault(s => s.Id == currencyCodeTrxn);
            MPGSMagneticAuthReq externalRequest = new MPGSMagneticAuthReq()
            {
                apiOperation = Common.Constants.MPGSConstants.OperationAUTHORIZE,
                transaction = new Transaction()
                {
                    source = Constants.MPGSConstants.TransactionSource
                },

                order = new Order()
                {
                    currency = currency != null ? currency.Describtion : Common.Constants.MPGSConstants.Currency,
                    amount = totalAmount
                },
                sourceOfFunds = new SourceOfFundsMagneticReq()
                {
                    provided = new ProvidedMagneticReq()
                    {
                        card = new CardMagneticAuthReq()
                        {
                            expiry = new MPGReqExpiry()
                            {
                                month = request.DateExpiration.Substring(2, 2),
                                year = request.DateExpiration.Substring(0, 2)
                            },
                            number = request.Track2Data.Split('=')[0].TrimStart(';'),
                            track2 = request.Track2Data,
                        }
                    },

                    type = Common.Constants.MPGSConstants.SourceOfFundType

                },
                posTerminal = new PosTerminalMagneticReq()
                {
                    lane = Constants.MPGSConstants.posTerminalLane,
                    panEntryMode = getPanEntryFormPosEntry(request.POSEntryMode),
                    attended = Constants.MPGSConstants.posTerminalAttened,
                    cardholderActivated = cardholderActivated,
                    inputCapability = inputCapability,
                    location = "MERCHANT_TERMINAL_OFF_PREMISES",
                    onlineReasonCode = Constants.MPGSConstants.onlineReasonCode
                },
            };
            // Same sub-merchant rule as the other builders, with MerchantChannel required for the
            // state and country lookups.
            if (AdditionalData != null && (AdditionalData is MPGSConfigurations) && ((MPGSConfigurations)AdditionalData).IsSubMerchant == true)
            {
                externalRequest.order.subMerchant = new MPGSOrderSubMerchant
                {
                    bankIndustryCode = MerchantChannel?.CategoryCodeId.ToString(),
                    identifier = MerchantChannel?.MerchantAcqIdForSupportServices.ToString(),
                    phone = TransactionMerchant?.ContactPersonPhone,
                    registeredName = MerchantChannel?.MerchantName,
                    tradingName = MerchantChannel?.MerchantName,
                    address = new MPGSOrderSubMerchantAddress
                    {
                        city = CacheManager.Instance.StateList.FirstOrDefault(x => x.Id == MerchantChannel.StateId)?.Name,
                        company = MerchantChannel?.MerchantName,
                        country = CacheManager.Instance.CountryList.FirstOrDefault(x => x.Id == MerchantChannel.CountryId)?.Iso,
                        street = MerchantChannel?.Address1
                    }
                };
            }
            // Same PIN rule as the other authorize builders.
            if (string.IsNullOrWhiteSpace(request.PinBlock) && string.IsNullOrWhiteSpace(request.KeySerialNumber))
                return externalRequest;
            else
            {
                if (!string.IsNullOrWhiteSpace(request.PinBlock) && !string.IsNullOrWhiteSpace(request.KeySerialNumber))
                {
                    externalRequest.sourceOfFunds.provided.card.pin = new SourceOfFundsProvidedCardPin()
                    {
                        encryptionState = "VALID",
                        keySerialNumber = request.KeySerialNumber,
                        payload = request.PinBlock,
                    };
                }
                else
                {
                    throw new Exception("An error occurred while validation PIN Block");
                }
            }
            return externalRequest;
        }

        #region Convert From External to Internal
        /// <summary>
        /// Maps a gateway reply onto the internal response. A reply counts as approved when it has
        /// a response object, its result is absent or SUCCESS, and its gateway code is absent or
        /// APPROVED, all compared case-insensitively. The message is then refined from the acquirer
        /// code and the cached response list, and errors mark the middleware action failed. Any
        /// exception is logged and swallowed, leaving the response partly filled.
        /// </summary>
        public override void ConvertFromExternalResponse(ExternalResponseBase externalResponse, ExecuteTransactionRes internalResponse)
        {
            try
            {
                var externalRes = (externalResponse as MPGSRes);
                if (externalRes != null)
                {
                    if (
                        externalRes.response != null
                        && (externalRes.result == null || externalRes.result.ToUpper() == "SUCCESS")
                        && (externalRes.response.gatewayCode == null || (externalRes.response.gatewayCode != null && externalRes.response.gatewayCode.ToUpper() == "APPROVED")))
                    {
                        // An acquirer code equal to the success code shows only the acquirer
                        // message. Any other code is prefixed, so code 05 with message Declined
                        // gives Response code 05 - Declined.
                        if (externalRes.response.acquirerCode == Constants.MPGSConstants.SuccessActionCode)
                        {
                            internalResponse.Message = externalRes.response.acquirerMessage;
                        }
                        else if (externalRes.response != null && !string.IsNullOrWhiteSpace(externalRes.response.acquirerCode))
                        {
                            internalResponse.Message = "Response code " + externalRes.response.acquirerCode + " - " + externalRes.response.acquirerMessage;
                        }
                        else
                        {
                            // Without an acquirer code, the gateway code is shown, or the result
                            // when the gateway code is blank.
                            internalResponse.Message = (externalRes.response == null || string.IsNullOrWhiteSpace(externalRes.response.gatewayCode)) ? externalRes.result : externalRes.response.gatewayCode;
                        }
                    }
                    else
                    {
                        // A rejected reply uses the same message rules, minus the success-code
                        // case.
                        if (externalRes.response != null && !string.IsNullOrWhiteSpace(externalRes.response.acquirerCode))
                        {
                            internalResponse.Message = "Response code " + externalRes.response.acquirerCode + " - " + externalRes.response.acquirerMessage;
                        }
                        else
                        {
                            internalResponse.Message = (externalRes.response == null || string.IsNullOrWhiteSpace(externalRes.response.gatewayCode)) ? externalRes.result : externalRes.response.gatewayCode;
                        }
                    }

                    // ApprovalCode, TransactionNo and SystemTraceNr are assigned again further
                    // down. The later values are the ones kept: the authorization code, the
                    // receipt and the stan.
                    internalResponse.ApprovalCode = externalRes.response?.acquirerCode;
                    internalResponse.ActionCode = externalRes.authorizationResponse?.responseCode;
                    internalResponse.TxnResponseCode = externalRes.authorizationResponse?.responseCode;
                    internalResponse.SystemTraceNr = externalRes.authorizationResponse?.stan;
                    internalResponse.TransactionNo = externalRes.transaction?.id;
                    // The ACS URL, redirect HTML and PaReq are taken only when every object on
                    // their path exists; otherwise each is null.
                    internalResponse.AcsUrl = (externalRes._3DSecure != null && externalRes._3DSecure.authenticationRedirect != null && externalRes._3DSecure.authenticationRedirect.customized != null && externalRes._3DSecure.authenticationRedirect.customized.acsUrl != null) ? externalRes._3DSecure.authenticationRedirect.customized.acsUrl : null;
                    internalResponse.RedirectHtml = (externalRes.authentication != null && externalRes.authentication.redirectHtml != null) ? externalRes.authentication.redirectHtml : null;
                    internalResponse.PaReq = (externalRes._3DSecure != null && externalRes._3DSecure.authenticationRedirect != null && externalRes._3DSecure.authenticationRedirect.customized != null && externalRes._3DSecure.authenticationRedirect.customized.paReq != null) ? externalRes._3DSecure.authenticationRedirect.customized.paReq : null;
                    internalResponse.ResponseProceed = externalRes.response?.gatewayRecommendation;
                    // The same 3-D Secure id is stored both as MD and as ThreeDSecureId.
                    internalResponse.MD = externalRes._3DSecureId;
                    internalResponse.ThreeDSecureId = externalRes._3DSecureId;
                    // Values under authentication take precedence. For ECI, token, PaRes status
                    // and enrollment, the _3DSecure structure is the fallback when the
                    // authentication value is missing or blank.
                    internalResponse.AcsEci = (externalRes.authentication != null && externalRes.authentication._3ds != null && !string.IsNullOrWhiteSpace(externalRes.authentication._3ds.acsEci)) ? externalRes.authentication._3ds.acsEci : externalRes._3DSecure != null ? externalRes._3DSecure.acsEci : null;
                    internalResponse.TransactionId = (externalRes.authentication != null && externalRes.authentication._3ds != null && !string.IsNullOrWhiteSpace(externalRes.authentication._3ds.transactionId)) ? externalRes.authentication._3ds.transactionId : null;
                    internalResponse.ProtocolVersion = (externalRes.authentication != null && externalRes.authentication._3ds2 != null && !string.IsNullOrWhiteSpace(externalRes.authentication._3ds2.protocolVersion)) ? externalRes.authentication._3ds2.protocolVersion : null;
                    internalResponse.TransactionStatus = (externalRes.authentication != null && externalRes.authentication._3ds2 != null && !string.IsNullOrWhiteSpace(externalRes.authentication._3ds2.transactionStatus)) ? externalRes.authentication._3ds2.transactionStatus : null;
                    internalResponse.AuthenticationToken = (externalRes.authentication != null && externalRes.authentication._3ds != null && !string.IsNullOrWhiteSpace(externalRes.authentication._3ds.authenticationToken)) ? externalRes.authentication._3ds.authenticationToken : externalRes._3DSecure != null ? externalRes._3DSecure.authenticationToken : null;
                    internalResponse.PaResStatus = (externalRes.authentication != null && externalRes.authentication._3ds1 != null && !string.IsNullOrWhiteSpace(externalRes.authentication._3ds1.paResStatus)) ? externalRes.authentication._3ds1.paResStatus : externalRes._3DSecure != null ? externalRes._3DSecure.paResStatus : null;
                    internalResponse.VeResEnrolled = (externalRes.authentication != null && externalRes.authentication._3ds1 != null && !string.IsNullOrWhiteSpace(externalRes.authentication._3ds1.veResEnrolled)) ? externalRes.authentication._3ds1.veResEnrolled : externalRes._3DSecure != null ? externalRes._3DSecure.veResEnrolled : null;
                    internalResponse.Xid = externalRes._3DSecure?.xid;
                    internalResponse.ApprovalCode = externalRes.transaction?.authorizationCode;
                    // The retrieval reference prefers the authorization response's transaction
                    // identifier, then the transaction receipt, else null.
                    internalResponse.RetrievalRefNr = (externalRes.authorizationResponse != null && !string.IsNullOrEmpty(externalRes.authorizationResponse.transactionIdentifier)) ? externalRes.authorizationResponse.transactionIdentifier : (externalRes.transaction != null && !string.IsNullOrEmpty(externalRes.transaction.receipt)) ? externalRes.transaction.receipt : null;
                    internalResponse.TransactionNo = externalRes.transaction?.receipt;
                    internalResponse.SystemTraceNr = externalRes.authorizationResponse?.stan;
                    internalResponse.orderResult = externalRes.result;
                    // A missing order gives an empty orderStatus rather than null.
                    internalResponse.orderStatus = externalRes.order != null ? externalRes.order.status : string.Empty;
                    internalResponse.MPGSOrderId = externalRes.OrderId;
                    internalResponse.MPGSTransactionId = externalRes.TransactionId;

                    // Chip response data is turned back into the internal ICC field only when the
                    // whole sourceOfFunds path is present.
                    if (externalRes != null
                   && externalRes.sourceOfFunds != null
                   && externalRes.sourceOfFunds.provided != null
                   && externalRes.sourceOfFunds.provided.card != null
                   && externalRes.sourceOfFunds.provided.card.emvResponse != null)
                    {
                        internalResponse.ICCardSystemRelatedData = GetEMVFromEMVRequest(externalRes.sourceOfFunds.provided.card.emvResponse);
                    }


                }
                else
                {
                    // Reached only when the reply is not an MPGSRes, so externalRes is null here
                    // and the message becomes the empty string.
                    internalResponse.Message = externalRes?.error != null ? externalRes.error.cause : string.Empty;
                }

                // For a numeric acquirer code, the cached response table supplies the description.
                // Code 0 shows the description alone; others show Response code, the original code
                // text and the description, so 05 looks up entry 5. An unknown code keeps the
                // earlier message, and an ActionCode of 6 forces the message Error.
                if (externalRes != null && externalRes.response != null && !string.IsNullOrWhiteSpace(externalRes.response.acquirerCode))
                {
                    if (int.TryParse(externalRes.response.acquirerCode, out int acquirerCode))
                    {
                        if (internalResponse.ActionCode == "6")
                            internalResponse.Message = "Error";
                        else
                        {
                            var responseCode = CacheManager.Instance.TransactionResponseList.FirstOrDefault(t => t.Code == acquirerCode);
                            internalResponse.Message = responseCode == null ? internalResponse.Message : (acquirerCode == 0) ? responseCode.Description : "Response code " + externalRes.response.acquirerCode + " - " + responseCode.Description;
                        }
                    }
                }

                // A message equal to error in any letter case marks the middleware action failed
                // and copies the message.
                if (internalResponse != null && internalResponse.Message != null && internalResponse.Message.ToLower().Equals("error"))
                {

                    internalResponse.MWActionCode = Convert.ToString((int)MWActionCode.Failed);
                    internalResponse.MWMessage = internalResponse.Message;
                }

                // A gateway error object overrides both messages with cause and explanation, so
                // cause X and explanation Y give X - Y. It also marks the action failed, whatever
                // was decided above.
                if (externalRes != null && externalRes.error != null)
                {

                    internalResponse.MWActionCode = Convert.ToString((int)MWActionCode.Failed);
                    internalResponse.MWMessage = string.Format("{0} - {1}", externalRes.error.cause, externalRes.error.explanation);
                    internalResponse.Message = string.Format("{0} - {1}", externalRes.error.cause, externalRes.error.explanation);
                }
            }

            catch (Exception ex)
            {
                // Exceptions are logged but not rethrown, so callers receive whatever was mapped
                // before the failure.
                LogException(ex);
            }
        }
        #endregion

        /// <summary>
        /// Turns a hex string, optionally separated by dashes, into bytes two characters at a time,
        /// so 0A-1B gives bytes 0x0A and 0x1B. An odd trailing character is dropped by the integer
        /// division, a null input throws, and non-hex pairs throw FormatException.
        /// </summary>
        public static byte[] ConvertFromStringToHex(string inputHex)
        {
            inputHex = inputHex.Replace("-", "");
            byte[] resultantArray = new byte[inputHex.Length / 2];
            for (int i = 0; i < resultantArray.Length; i++)
            {
                resultantArray[i] = Convert.ToByte(inputHex.Substring(i * 2, 2), 16);
            }
            return resultantArray;
        }

        /// <summary>
        /// Builds SMS settings for a transaction. Only a reply with the success action code to a
        /// capture request fills the model; every other case returns a new, unfilled model. Any
        /// exception is logged, and the model built so far is returned.
        /// </summary>
        public override SMSModel GenerateSMSTemplate(ExecuteTransactionReq inRequest, ExecuteTransactionRes inResponse,
            ExternalRequestBase exRequest, ExternalResponseBase exResponse, long? bankId)
        {
            SMSModel smsModel = new SMSModel();
            try
            {
                // The operation name is read only from requests deriving from MPGSOperationReq;
                // any other request gives an empty string, so no SMS fields are filled.
                var apiOperation = (exRequest as MPGSOperationReq)?.apiOperation ?? string.Empty;
                var pan = string.Empty;

                if (inResponse.ActionCode == Constants.MPGSConstants.SuccessActionCode && apiOperation == Constants.MPGSConstants.OperationCAPTURE)
                {
                    // Inside this block the operation is the capture, so isSale is true and the
                    // sale setting and sale template are the ones read.
                    bool isSale = (apiOperation == Constants.MPGSConstants.OperationCAPTURE);

                    string isSendSMSConf = isSale ? Constants.ConfParameterConstants.SendSMSWithTransactionSale
                        : Constants.ConfParameterConstants.SendSMSWithTransactionVoid;

                    string smsTemplate = isSale
                        ? SysConfigurationManager.GetConfParameterValue(Constants.ConfParameterConstants.TransactionSMSTemplate, bankId)
                        : SysConfigurationManager.GetConfParameterValue(Constants.ConfParameterConstants.TransactionSMSTemplateVoid, bankId);

                    bool isSendSMS = false;
                    // A missing or non-boolean setting leaves isSendSMS false.
                    bool.TryParse(SysConfigurationManager.GetConfParameterValue(isSendSMSConf, bankId), out isSendSMS);
                    smsModel.IsSendSMS = isSendSMS;
                    smsModel.TransactionSMSTemplate = smsTemplate;
                    smsModel.toMobileNumber = inRequest.MobileNo;
                    // The PAN is sent as the empty string.
                    smsModel.PAN = pan;
                    smsModel.Amount = inRequest.AmountTrxn;

                    var merchant = TransactionMerchant;
                    if (merchant != null)
                    {
                        smsModel.MerchantName = merchant.MerchantName;
                        smsModel.MerchantID = merchant.MerchantId.ToString();
                    }

                    // When ConvertFromExternalResponse mapped this response, TransactionNo holds
                    // the transaction receipt.
                    smsModel.ReferenceNumber = inResponse.TransactionNo;
                    smsModel.CommunicationLogId = CommunicationLogId;
                }

            }
            catch (Exception ex)
            {
                LogException(ex);
            }

            return smsModel;
        }

        /// <summary>
        /// Does no setup of its own; the fields are filled during ConvertToExternalRequest.
        /// </summary>
        public MPGSMessagesAdapter()
        {
        }

        /// <summary>
        /// Loads raw chip data and copies the value of each listed EMV tag into the matching
        /// request field. Other tags are ignored, and a repeated tag keeps its last value. Null
        /// input throws before any parsing.
        /// </summary>
        public Common.Message.IntegrationMessages.MPGS.EmvRequest ParseEmv(string ICCardSystemRelatedData)
        {
            Common.Message.IntegrationMessages.MPGS.EmvRequest emvRequest = new Common.Message.IntegrationMessages.MPGS.EmvRequest();

            EMVInfoWrapper emvWrapper = new EMVInfoPlainWrapper();

            if (ICCardSystemRelatedData == null)
                throw new SOLRANEXSystemException("IC Card System Related Data Is empty");

            emvWrapper.LoadData(ICCardSystemRelatedData);
            var emv = emvWrapper.ExtractedTLVList;
            foreach (var tlv in emv)
            {
                var tag = tlv.TagStr;
                switch (tag)
                {
                    // Tags are compared as the wrapper's TagStr text, so they must match these
                    // uppercase hex spellings exactly.
                    case "9F26":
                        emvRequest.Emv9F26 = tlv.Value;
                        break;
                    case "82":
                        emvRequest.Emv82 = tlv.Value;
                        break;
                    case "9F37":
                        emvRequest.Emv9F37 = tlv.Value;
                        break;
                    case "95":
                        emvRequest.Emv95 = tlv.Value;
                        break;
                    case "9F36":
                        emvRequest.Emv9F36 = tlv.Value;
                        break;
                    case "9A":
                        emvRequest.Emv9A = tlv.Value;
                        break;
                    case "5F2A":
                        // A four-character value drops its first character, so 0123 becomes 123;
                        // other lengths are copied unchanged. The same rule applies to 9F1A just
                        // below.
                        emvRequest.Emv5F2A = tlv.Value.Length == 4 ? tlv.Value.Substring(1, 3) : tlv.Value;
                        break;
                    case "9F1A":
                        emvRequest.Emv9F1A = tlv.Value.Length == 4 ? tlv.Value.Substring(1, 3) : tlv.Value;
                        break;
                    case "9C":
                        emvRequest.Emv9C = tlv.Value;
                        break;
                    case "9F33":
                        emvRequest.Emv9F33 = tlv.Value;
                        break;
                    case "9F10":
                        emvRequest.Emv9F10 = tlv.Value;
                        break;
                    case "84":
                        emvRequest.EMV84 = tlv.Value;
                        break;
                    case "9F27":
                        emvRequest.Emv9F27 = tlv.Value;
                        break;
                    case "9F02":
                        emvRequest.Emv9F02 = tlv.Value;
                        break;
                    case "9F34":
                        emvRequest.Emv9F34 = tlv.Value;
                        break;
                    case "5F34":
                        // MPGSEmvAuthReq reads this value to set the card sequence number.
                        emvRequest.Emv5F34 = tlv.Value;
                        break;

                }
            }
            return emvRequest;
        }

        /// <summary>
        /// Maps the full three-character POS entry mode to a PAN entry mode constant. Unlike
        /// CheckEntryMode it does not pad, so a two-character mode such as 51 is not found. Each
        /// pair of modes sharing a prefix maps to the same value, and anything else, including
        /// null, throws.
        /// </summary>
        public string getPanEntryFormPosEntry(string POSEntry)
        {
            try
            {
                switch (POSEntry)
                {
                    case "011":
                        return Constants.MPGSConstants.PanEnteryKEYED;

                    case "021":
                        return Constants.MPGSConstants.PanEnterySWIPE;

                    case "801":
                        return Constants.MPGSConstants.PanEnteryCHIPFALLBACK;

                    case "802":
                        return Constants.MPGSConstants.PanEnteryCHIPFALLBACK;

                    case "051":
                        return Constants.MPGSConstants.PanEnteryCHIP;

                    case "052":
                        return Constants.MPGSConstants.PanEnteryCHIP;

                    case "071":
                        return Constants.MPGSConstants.PanEnteryRFIDCHIP;

                    case "072":
                        return Constants.MPGSConstants.PanEnteryRFIDCHIP;

                    default:
                        throw new SOLRANEXSystemException("POS Entery Mode is not found");
                }
            }
            catch (Exception)
            {
                // Every failure, including the one thrown by the default case, is rethrown as a
                // new exception with the same message.
                throw new SOLRANEXSystemException("POS Entery Mode is not found");
            }
        }
    }
}
