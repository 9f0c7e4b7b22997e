/*
 * Declares sending an SMS text to a mobile number, with optional log, bank and notification
 * details.
 */
using Common.Message.BankNotificationManagement;

namespace Framework.Interfaces
{
    public interface ISms
    {
        bool SendSms(string toMobileNumber, string smsMessage, string logMessage, long communicationLogId = 0, long? bankId = null, BankNotificationModel bankNotificationModel = null);
    }
}
