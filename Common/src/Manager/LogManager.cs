using System;
using Common.DbPropertyLayer;
using SOLRANEX.DBHelper;

namespace Framework.Manager
{
    /// <summary>
    /// Writes log messages and exceptions into the database.
    /// </summary>
    public static class LogManager
    {
        public static long LogMessage(string message, int category)
        {
            return LogDBHelper.SaveMessageLog(new MessageLog { Message = message, Category = category, CreatedAt = DateTime.Now });
        }

        public static long LogException(Exception ex, long communicationLogId = 0, string details = null)
        {
            string message = details == null ? ex.Message : details + ": " + ex.Message;
            return LogDBHelper.SaveExceptionLog(new ExceptionLog { CommunicationLogId = communicationLogId, Message = message, StackTrace = ex.ToString(), CreatedAt = DateTime.Now });
        }
    }
}
