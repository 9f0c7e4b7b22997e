/*
 * Tests MPGSMessagesAdapter in both directions. ConvertToExternalRequest picks an MPGS request
 * class from the adapter flags (IsWebRequest, IsCheck3DS, IsProcess3DS, the merchant's
 * auth-capture and 3-D Secure settings) and from the request's message type, processing code and
 * POS entry mode. ConvertFromExternalResponse fills an ExecuteTransactionRes from an MPGSRes.
 * Card() builds a keyed-in card request and Chip() a chip request with track 2 and ICC data; each
 * test changes one of them and casts the result to the class it expects, so a wrong branch fails
 * at the cast. Some conversions also write back into the source request, and the tests check those
 * fields.
 */
using System;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.CubeMessages;
using Common.Message.IntegrationMessages.MPGS;
using SOLRANEX.Adapters;
using Xunit;

namespace SOLRANEX.Tests
{
    public class MPGSMessagesAdapterTests
    {
        /// <summary>
        /// ICC data as tag, one-byte length, value. For example "9F26" "08" followed by 8 bytes is
        /// expected in Emv9F26, "5F2A" "02" "0818" gives Emv5F2A "818", "5F34" gives sequence
        /// number "001", and "5F20" fills CardHolderName.
        /// </summary>
        private const string Icc = "9F2608112233445566778882021980" + "9F3704AABBCCDD" + "5F2A020818" + "9F02060000000010509F34031E0300" + "5F340101"
            + "5F200B434152442F484F4C444552";

        /// <summary>
        /// authCapture defaults to true, which turns a web 0100 into AUTHORIZE. With false it
        /// becomes PAY, as the tests at 282 and 331 show. NodeId is set so the terminal has a node
        /// to resolve.
        /// </summary>
        private static MPGSMessagesAdapter Adapter(bool web, bool authCapture = true, bool enforce3DS = false)
        {
            return new MPGSMessagesAdapter
            {
                IsWebRequest = web,
                MerchantChannel = new Merchant { IsAuthCaptureMPGS = authCapture, Enforce3DSecure = enforce3DS },
                TransactionTerminal = new Terminal { NodeId = 1 }
            };
        }

        /// <summary>
        /// The amount "1050" is in minor units, and the processing code parameter lets the same
        /// card select capture, refund or void.
        /// </summary>
        private static ExecuteTransactionReq Card(string processingCode = "000000")
        {
            return new ExecuteTransactionReq { MessageTypeID = "0100", ProcessingCode = processingCode, AmountTrxn = "1050", CurrencyCodeTrxn = "818", PAN = "5123450000000008", DateExpiration = "2905", cvv2 = "123" };
        }

        /// <summary>
        /// Entry mode "051" marks a chip read. The track 2 data keeps its ";" and "?" sentinels so
        /// the tests can show they are stripped.
        /// </summary>
        private static ExecuteTransactionReq Chip(string termCapa = "E0F8C8", string msgReasonCode = "3")
        {
            return new ExecuteTransactionReq
            {
                MessageTypeID = "0100", ProcessingCode = "000000", POSEntryMode = "051", AmountTrxn = "1050", CurrencyCodeTrxn = "818", DateExpiration = "2905",
                Track2Data = ";5123450000000008=29052011234567890?", ICCardSystemRelatedData = Icc, TermCapa = termCapa, MsgReasonCode = msgReasonCode
            };
        }

        [Fact]
        public void WebManualPayCarriesAmountWithFeeCurrencyAndCard()
        {
            var request = Card();
            request.FeeAmount = "25";

            // Fee and amount are added before conversion: 1050 + 25 = 1075 minor units, giving
            // "10.75". Currency 818 maps to its ISO 4217 code "EGP".
            var pay = (MPGSManualPayReq)Adapter(web: true, authCapture: false).ConvertToExternalRequest(request, MessageFormat.MPGS);

            Assert.Equal("PAY", pay.apiOperation);
            Assert.Equal("10.75", pay.order.amount);
            Assert.Equal("EGP", pay.order.currency);
            Assert.Equal("123", pay.sourceOfFunds.provided.card.securityCode);
            Assert.Equal("INTERNET", pay.transaction.source);
            // With no 3-D Secure data and the merchant not enforcing it, no authentication block
            // is built.
            Assert.Null(pay.authentication);
        }

        [Fact]
        public void WebManualPayWith3DSecureDataAddsTheAuthentication()
        {
            var request = Card();
            request.vpc_VerToken = "TOKEN";
            request.vpc_3DSECI = "05";
            request.vpc_specificationVersion = "2.2.0";
            request.vpc_3DSstatus = "Y";

            // When the specification version is 2.x, the data lands in the _3ds2 block and _3ds1
            // stays empty.
            var pay = (MPGSManualPayReq)Adapter(web: true, authCapture: false, enforce3DS: true).ConvertToExternalRequest(request, MessageFormat.MPGS);

            Assert.Equal("TOKEN", pay.authentication._3ds.authenticationToken);
            Assert.Equal("2.2.0", pay.authentication._3ds2.protocolVersion);
            Assert.Null(pay.authentication._3ds1);
        }

        [Fact]
        public void MotoPayDropsTheSecurityCode()
        {
            var request = Card();
            request.MotoFlag = "1";

            // The MOTO flag drops the CVV that Card() set.
            var pay = (MPGSManualPayReq)Adapter(web: true, authCapture: false).ConvertToExternalRequest(request, MessageFormat.MPGS);

            Assert.Equal("MOTO", pay.transaction.source);
            Assert.Null(pay.sourceOfFunds.provided.card.securityCode);
        }

        [Fact]
        public void WebAuthorizeCaptureRefundAndVoidPickTheirOperations()
        {
            var capture = Card("200200");
            capture.MessageTypeID = "0200";
            var refund = Card("200000");
            refund.MessageTypeID = "0200";
            var voidRequest = Card("020000");
            voidRequest.MessageTypeID = "0200";
            voidRequest.TargetTransactionId = "T-9";

            // A 0100 goes to AUTHORIZE. A 0200 with "200200" goes to CAPTURE, with "200000" to
            // REFUND, and with "020000" to VOID, which also needs TargetTransactionId.
            var authorize = (MPGSManualAuthReq)Adapter(web: true).ConvertToExternalRequest(Card(), MessageFormat.MPGS);
            var captured = (MPGSCaptureReq)Adapter(web: true).ConvertToExternalRequest(capture, MessageFormat.MPGS);
            var refunded = (MPGSRefundReq)Adapter(web: true).ConvertToExternalRequest(refund, MessageFormat.MPGS);
            var voided = (MPGSVoidReq)Adapter(web: true).ConvertToExternalRequest(voidRequest, MessageFormat.MPGS);

            Assert.Equal("AUTHORIZE", authorize.apiOperation);
            Assert.Equal("5123450000000008", authorize.sourceOfFunds.provided.card.number);
            Assert.Equal(("123", null), (authorize.sourceOfFunds.provided.card.securityCode, authorize.sourceOfFunds.provided.card.sequenceNumber));
            // Capture carries the amount as the string "10.5" while refund carries the decimal
            // 10.5m; in both, 1050 minor units lose the trailing zero.
            Assert.Equal(("CAPTURE", "10.5", "EGP"), (captured.apiOperation, captured.transaction.amount, captured.transaction.currency));
            Assert.Equal(("REFUND", 10.5m), (refunded.apiOperation, refunded.transaction.amount));
            Assert.Equal(("VOID", "T-9"), (voided.apiOperation, voided.transaction.targetTransactionId));
            // An approved capture fills the SMS of the sale.
            capture.MobileNo = "249912345678";
            // An action code of "00" sends the SMS to the mobile number set on the capture
            // request.
            Assert.Equal("249912345678", Adapter(web: true).GenerateSMSTemplate(capture, new ExecuteTransactionRes { ActionCode = "00" }, captured, null, 1).toMobileNumber);
        }

        [Fact]
        public void ChipAuthorizeParsesTheIccDataIntoTheEmvFields()
        {
            var request = Chip();

            // A non-web request with entry mode "051" and ICC data becomes an EMV authorize.
            var authorize = (MPGSEmvAuthReq)Adapter(web: false).ConvertToExternalRequest(request, MessageFormat.MPGS);

            var card = authorize.sourceOfFunds.provided.card;
            Assert.Equal("5123450000000008", card.number);
            // The track 2 sent on has the start and end sentinels removed, and the PAN is the part
            // before "=".
            Assert.Equal("5123450000000008=29052011234567890", card.track2);
            Assert.Equal("1122334455667788", card.emvRequest.Emv9F26);
            Assert.Equal("818", card.emvRequest.Emv5F2A);
            Assert.Equal("001", card.sequenceNumber);
            Assert.Equal("CHIP", authorize.posTerminal.panEntryMode);
            // Chip() uses message reason code "3", which maps to ELECTRONIC_COMMERCE.
            Assert.Equal("ELECTRONIC_COMMERCE", authorize.posTerminal.cardholderActivated);
            Assert.Equal("SN-PAX-A920-0001", authorize.posTerminal.serialNumber);
            // Conversion writes the ICC cardholder name and the signature flag back into the
            // source request.
            Assert.Equal("CARD/HOLDER", request.CardHolderName);
            Assert.True(request.SignatureRequired);
            var contactless = Chip();
            contactless.POSEntryMode = "071";
            // Entry mode "071" gives RFID_CHIP instead of CHIP.
            Assert.Equal("RFID_CHIP", ((MPGSEmvAuthReq)Adapter(web: false).ConvertToExternalRequest(contactless, MessageFormat.MPGS)).posTerminal.panEntryMode);
        }

        [Fact]
        public void MagneticStripeAuthorizeTakesTheCardFromTrack2()
        {
            var request = Chip();
            request.POSEntryMode = "021";
            // Without ICC data and with entry mode "021", conversion takes the magnetic-stripe
            // branch.
            request.ICCardSystemRelatedData = null;

            var authorize = (MPGSMagneticAuthReq)Adapter(web: false).ConvertToExternalRequest(request, MessageFormat.MPGS);

            Assert.Equal("5123450000000008", authorize.sourceOfFunds.provided.card.number);
            Assert.Equal("SWIPE", authorize.posTerminal.panEntryMode);
            // The input capability is written back into the request.
            Assert.Equal("MAGNETIC_STRIPE", request.TerminalInputCapability);
        }

        [Fact]
        public void ThreeDSecureCheckTakesTheBrowserDataAndProcessTakesThePaRes()
        {
            var request = Card();
            request.SessionId = "S-1";
            request.ResponseUrl = "https://shop/back";
            // The JSON values are all strings. The check request turns javaEnabled into a bool,
            // cuts "en-US" to "en" and keeps screen height as text.
            request.DeviceFingerPrint = "{\"browserName\":\"Firefox\",\"javaEnabled\":\"true\",\"browserLanguage\":\"en-US\",\"sizeScreenH\":\"900\"}";
            var check = Adapter(web: true);
            check.IsCheck3DS = true;
            var process = Adapter(web: true);
            process.IsProcess3DS = true;

            var checkRequest = (MPGS3DSCheckSReq)check.ConvertToExternalRequest(request, MessageFormat.MPGS);
            // The process step needs only PaRes from the request.
            var processRequest = (MPGS3DSProcessACSReq)process.ConvertToExternalRequest(new ExecuteTransactionReq { PaRes = "PARES" }, MessageFormat.MPGS);

            Assert.Equal("Firefox", checkRequest.device.browser);
            Assert.True(checkRequest.device.browserDetails.javaEnabled);
            Assert.Equal("en", checkRequest.device.browserDetails.language);
            Assert.Equal("900", checkRequest.device.browserDetails.screenHeight);
            Assert.Equal("S-1", checkRequest.session.id);
            Assert.Equal("CUSTOMIZED", checkRequest.ThreeDSecure.authenticationRedirect.pageGenerationMode);
            Assert.Equal("PARES", processRequest._3DSecure.paRes);
        }

        [Theory]
        [InlineData("E0F8C8", "CHIP_AND_KEY_ENTRY_AND_MAGNETIC_STRIPE")]
        [InlineData("20F8C8", "CHIP")]
        [InlineData("60F8C8", "CHIP_AND_MAGNETIC_STRIPE")]
        [InlineData("80F8C8", "KEY_ENTRY")]
        [InlineData("00F8C8", "UNKNOWN")]
        public void CapabilityBitsGiveTheInputCapability(string termCapa, string expected)
        {
            // The first byte of TermCapa selects the capability. From the cases, 0x80 means key
            // entry, 0x40 magnetic stripe and 0x20 chip: E0 = all three, 60 = chip and stripe, 00
            // = UNKNOWN.
            var authorize = (MPGSEmvAuthReq)Adapter(web: false).ConvertToExternalRequest(Chip(termCapa), MessageFormat.MPGS);

            Assert.Equal(expected, authorize.posTerminal.inputCapability);
        }

        [Fact]
        public void MessageReasonCodesGiveCardholderActivationOrFail()
        {
            // Reason code "7" maps to SELF_SERVICE_TERMINAL, and an unmapped code such as "99"
            // throws.
            var vending = (MPGSEmvAuthReq)Adapter(web: false).ConvertToExternalRequest(Chip(msgReasonCode: "7"), MessageFormat.MPGS);

            Assert.Equal("SELF_SERVICE_TERMINAL", vending.posTerminal.cardholderActivated);
            Assert.Throws<SOLRANEXSystemException>(() => Adapter(web: false).ConvertToExternalRequest(Chip(msgReasonCode: "99"), MessageFormat.MPGS));
        }

        [Fact]
        public void UnknownEntryModeAndPinBlockWithoutKeySerialNumberAreRefused()
        {
            var unknownMode = Chip();
            unknownMode.POSEntryMode = "091";
            var pinWithoutKsn = Chip();
            pinWithoutKsn.PinBlock = "1A2B3C4D5E6F7788";

            // An entry mode with no mapping throws SOLRANEXSystemException, whose message text is
            // matched as the code spells it.
            var modeError = Assert.Throws<SOLRANEXSystemException>(() => Adapter(web: false).ConvertToExternalRequest(unknownMode, MessageFormat.MPGS));
            // A PIN block with no key serial number fails with a plain Exception rather than
            // SOLRANEXSystemException.
            var pinError = Assert.Throws<Exception>(() => Adapter(web: false).ConvertToExternalRequest(pinWithoutKsn, MessageFormat.MPGS));

            Assert.StartsWith("Unkown POS Entry Mode", modeError.Message);
            Assert.Equal("An error occurred while validation PIN Block", pinError.Message);
        }

        [Fact]
        public void ApprovedReplyTakesTheMessageOfTheTransactionResponseAndTheChipData()
        {
            var reply = new MPGSRes
            {
                result = "SUCCESS",
                response = new MPGSResponse { acquirerCode = "00", acquirerMessage = "OK", gatewayCode = "APPROVED" },
                transaction = new MPGSResTransaction { authorizationCode = "123456", receipt = "R1" },
                authorizationResponse = new MPGSAuthorizationResponse { responseCode = "00", stan = "000123" },
                sourceOfFunds = new MPGSResSourceOfFunds { provided = new MPGSResProvided { card = new MPGSResCard { emvResponse = new EmvRequest { Emv9F26 = "1122" } } } }
            };
            var response = new ExecuteTransactionRes();

            new MPGSMessagesAdapter().ConvertFromExternalResponse(reply, response);

            Assert.Equal("Approved", response.Message);
            // The receipt fills both TransactionNo and RetrievalRefNr.
            Assert.Equal(("123456", "00", "R1", "R1"), (response.ApprovalCode, response.ActionCode, response.TransactionNo, response.RetrievalRefNr));
            // The EMV response is encoded back as tag, byte length and value: "9F26" + "02" +
            // "1122".
            Assert.Equal("9F26021122", response.ICCardSystemRelatedData);
            // MWActionCode is left unset on approval.
            Assert.Null(response.MWActionCode);
        }

        [Fact]
        public void DeclinedReplyNamesTheAcquirerCodeAndAnErrorReplyFails()
        {
            var declined = new ExecuteTransactionRes();
            var actionSix = new ExecuteTransactionRes();
            var error = new ExecuteTransactionRes();

            new MPGSMessagesAdapter().ConvertFromExternalResponse(new MPGSRes { result = "FAILURE", response = new MPGSResponse { acquirerCode = "51", gatewayCode = "DECLINED" } }, declined);
            new MPGSMessagesAdapter().ConvertFromExternalResponse(new MPGSRes { result = "FAILURE", response = new MPGSResponse { acquirerCode = "05" }, authorizationResponse = new MPGSAuthorizationResponse { responseCode = "6" } }, actionSix);
            new MPGSMessagesAdapter().ConvertFromExternalResponse(new MPGSRes { result = "ERROR", error = new MPGSError { cause = "INVALID_REQUEST", explanation = "Bad card" } }, error);

            // A declined reply names the acquirer code with its description.
            Assert.Equal("Response code 51 - Insufficient funds", declined.Message);
            // An authorization response code of "6" gives the generic "Error" message and
            // MWActionCode "1", even though an acquirer code is present.
            Assert.Equal(("Error", "1"), (actionSix.Message, actionSix.MWActionCode));
            // On result ERROR the message joins cause and explanation with " - ".
            Assert.Equal(("INVALID_REQUEST - Bad card", "1"), (error.Message, error.MWActionCode));
        }
    }
}
