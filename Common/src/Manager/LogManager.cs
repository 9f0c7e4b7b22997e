/*
 * Writes log records to the database through LogDBHelper and returns their ids. Each method stamps
 * the current local time. LogSMS works in two calls: one logs the request and returns its id, and
 * a second with that id adds the answer.
 */
using System;
using Common.DbPropertyLayer;
using SOLRANEX.DBHelper;

namespace Framework.Manager
{
    /// <summary>
    /// Writes log messages, exceptions and communication logs into the database.
    /// </summary>
    public static class LogManager
    {
        public static long LogMessage(string message, int category)
        {
            // Category is stored as given; PushNotificationManager passes 0.
            return LogDBHelper.SaveMessageLog(new MessageLog { Message = message, Category = category, CreatedAt = DateTime.Now });
        }

        public static long LogException(Exception ex, long communicationLogId = 0, string details = null)
        {
            // The default communicationLogId of 0 leaves the exception tied to no communication
            // log.
            var log = new ExceptionDetails(ex) { CommunicationLogId = communicationLogId };
            if (details != null)
                log.Message = details + ": " + log.Message;
            return LogDBHelper.SaveExceptionDetails(log);
        }

        /// <summary>
        /// Logs an SMS when requestLogId is 0 and returns the log's id; else adds the answer to
        /// the log requestLogId.
        /// </summary>
        public static long LogSMS(Common.Constants.SMSAPIType apiType, string mobileNumber, string message, string response, long requestLogId, long? bankId = null)
        {
            // In this branch the response argument is ignored; in the other branch only
            // requestLogId and response are used.
            if (requestLogId == 0)
                return LogDBHelper.SaveSMSLog(new SMSLog { SMSAPIType = (int)apiType, MobileNumber = mobileNumber, Message = message, BankId = bankId, RequestDateTime = DateTime.Now });
            LogDBHelper.SaveSMSResponse(requestLogId, response);
            return requestLogId;
        }

        /// <summary>
        /// Saves a communication log (under communicationLogId when it is already saved) and
        /// returns its id.
        /// </summary>
        public static long LogCommunicationMessage(string internalRequest, string internalResponse, string externalRequest, string externalResponse, long elapsedTime,
            int? terminalNodeId, int? merchantRefId, int? messageFormatId, int? messageTypeId, int status, string responseCode, long communicationLogId, string serviceName, string responseDescription)
        {
            // RequestDateTime is set to the current time as text in the current culture's format
            // on every call, including calls that pass the id of an existing log.
            return LogDBHelper.SaveCommunicationLog(new CommunicationLog
            {
                Id = communicationLogId,
                ServiceName = serviceName,
                RequestDateTime = DateTime.Now.ToString(),
                MerchantRefId = merchantRefId,
                TerminalNodeId = terminalNodeId,
                InternalRequest = internalRequest,
                InternalResponse = internalResponse,
                ExternalRequest = externalRequest,
                ExternalResponse = externalResponse,
                MessageFormatId = messageFormatId,
                MessageTypeId = messageTypeId,
                ElapsedTime = elapsedTime,
                Status = status,
                ResponseCode = responseCode,
                ResponseDescription = responseDescription
            });
        }
    }
}
