/*
 * Tests the bank notification SMS manager across banks 2 to 5, and the WhatsApp QR operation.
 * LastSms reads the newest SMSLog row for a number, so each assertion sees only the latest send.
 * The QR tests check both the returned PNG and the stored QR order.
 */
using System;
using System.Linq;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.BankNotificationManagement;
using Common.Message.CubeMessages.PayLink;
using Framework.Core;
using Framework.Core.SMS;
using SOLRANEX.DBHelper;
using Xunit;

namespace SOLRANEX.Tests
{
    [Collection("Hosts")]
    public class NotificationAndQRTests
    {
        /// <summary>
        /// Rows are taken newest first by Id; the tests treat a number with no row as null.
        /// </summary>
        private static SMSLog LastSms(string mobileNumber)
        {
            return Db.QueryFirst<SMSLog>("SELECT * FROM \"SMSLog\" WHERE \"MobileNumber\" = @mobileNumber ORDER BY \"Id\" DESC LIMIT 1", new { mobileNumber });
        }

        [Fact]
        public void SmsGoesThroughTheSharedHostOrTheMoMoSmsApiOfTheBank()
        {
            var merchant = new MoMoData("256774000001");
            var model = new BankNotificationModel { MerchantId = merchant.Merchant.MerchantId.ToString() };
            var sms = new BankNotificationSMSManager();

            // The fifth argument is the bank, as the logged BankId for bank 4 shows. Bank 2 sends
            // without logging, bank 3 logs the host's reply, and bank 4 logs under its own bank
            // id.
            Assert.True(sms.SendSms("249900000001", "OTP 1234", "OTP", 0, 2, model));
            Assert.Null(LastSms("249900000001"));
            Assert.True(sms.SendSms("249900000002", "OTP 1234", "OTP", 0, 3, model));
            Assert.Equal("Sent to 249900000002", LastSms("249900000002").Response);
            Assert.True(sms.SendSms("249900000003", "Paid 10.00", "Paid", 0, 4, model));
            Assert.Equal(4, LastSms("249900000003").BankId);
        }

        [Fact]
        public void SmsIsNotSentWithoutANotificationHostOrWhenTheHostRefuses()
        {
            var sms = new BankNotificationSMSManager();
            var model = new BankNotificationModel();

            // Bank 5 has no notification host, bank 2 refuses empty text, and bank 3's host
            // refuses the malformed number. That refused send is still logged, but with no
            // response time.
            Assert.False(sms.SendSms("249900000004", "OTP 1234", "OTP", 0, 5, model));
            Assert.False(sms.SendSms("249900000004", "", "OTP", 0, 2, model));
            Assert.False(sms.SendSms("2499-bad", "OTP 1234", "OTP", 0, 3, model));
            Assert.Null(LastSms("2499-bad").ResponseDateTime);
        }

        [Fact]
        public void WhatsAppQRIsAPngOfTheQROrderForTheMerchantFoundByMobileNumber()
        {
            // The number varies with the clock and ends in 1: a Ticks % 100000000 of 12345678
            // gives 2567123456781.
            var data = new MoMoData("2567" + DateTime.Now.Ticks % 100000000 + "1");

            var response = new GenerateQRWhatsApp().ExecuteOperation(new GenerateQRWhatsAppReq { MobileNumber = data.Merchant.MobileNumber, Amount = 2550, CurrencyId = 818, MerchantReference = "INV-1" });

            var png = Convert.FromBase64String(response.QRImage);
            // 0x89 followed by PNG are the first four bytes of the PNG file signature.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.Take(4));
            Assert.True(response.Success);
            Assert.Equal(data.Merchant.MerchantName, response.MName);
            var order = QROrderDBHelper.GetQROrder(response.TxnId);
            // Amount 2550 in minor units is stored as 25.50, and the EMV QR string carries it as
            // tag 54, length 05, value 25.50.
            Assert.Equal(25.50m, order.Amount);
            Assert.Contains("0540525.50", order.ISOQR);
            Assert.Contains(data.Terminal.TerminalId.ToString(), order.ISOQR);
            Assert.True(order.PWMSTxnId > 0);
        }

        [Fact]
        public void WhatsAppQRRefusesZeroAmountEmptyAndUnknownMobileNumbers()
        {
            var operation = new GenerateQRWhatsApp();

            // The zero case leaves Amount at 0 and the empty case leaves MobileNumber unset; both
            // fail validation with a system exception. The number 000, which names no merchant,
            // gives a business exception instead.
            var zero = Assert.Throws<SOLRANEXSystemException>(() => operation.ExecuteOperation(new GenerateQRWhatsAppReq { MobileNumber = "256774000002", CurrencyId = 818 }));
            var empty = Assert.Throws<SOLRANEXSystemException>(() => new GenerateQRWhatsApp().ExecuteOperation(new GenerateQRWhatsAppReq { Amount = 100, CurrencyId = 818 }));
            var unknown = Assert.Throws<SOLRANEXBusinessException>(() => new GenerateQRWhatsApp().ExecuteOperation(new GenerateQRWhatsAppReq { MobileNumber = "000", Amount = 100, CurrencyId = 818 }));

            Assert.Equal("Required fields: Invalid amount", zero.Message);
            Assert.Equal("Required fields: Invalid mobile number", empty.Message);
            Assert.Equal("Invalid mobile number", unknown.Message);
        }
    }
}
