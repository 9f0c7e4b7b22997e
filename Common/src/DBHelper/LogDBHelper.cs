/*
 * Writes log rows: message, exception, SMS and communication logs go through Db.Save, which
 * inserts a row whose Id is 0 and returns the new Id, while SMS responses are written onto an
 * existing SMSLog row.
 */
using Common.DbPropertyLayer;

namespace SOLRANEX.DBHelper
{
    public static class LogDBHelper
    {
        public static long SaveMessageLog(MessageLog log)
        {
            // PostgreSQL text holds no NUL character, which raw host messages may contain.
            log.Message = log.Message?.Replace('\0', ' ');
            return Db.Save<MessageLog, long>(log, "Id");
        }

        public static long SaveExceptionDetails(ExceptionDetails log)
        {
            return Db.Save<ExceptionDetails, long>(log, "Id");
        }

        public static long SaveSMSLog(SMSLog log)
        {
            return Db.Save<SMSLog, long>(log, "Id");
        }

        public static void SaveSMSResponse(long id, string response)
        {
            // Stamps the caller's local time; an id with no row updates nothing and raises no
            // error.
            Db.Execute("UPDATE \"SMSLog\" SET \"Response\" = @response, \"ResponseDateTime\" = @now WHERE \"Id\" = @id", new { id, response, now = System.DateTime.Now });
        }

        public static long SaveCommunicationLog(CommunicationLog log)
        {
            return Db.Save<CommunicationLog, long>(log, "Id");
        }
    }
}
