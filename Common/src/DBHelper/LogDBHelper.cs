using Common.DbPropertyLayer;

namespace SOLRANEX.DBHelper
{
    public static class LogDBHelper
    {
        public static long SaveMessageLog(MessageLog log)
        {
            // PostgreSQL text holds no NUL character, which raw host messages may contain.
            log.Message = log.Message?.Replace('\0', ' ');
            return Db.Scalar<long>("INSERT INTO \"MessageLog\" (\"Message\", \"Category\", \"CreatedAt\") VALUES (@Message, @Category, @CreatedAt) RETURNING \"Id\"", log);
        }

        public static long SaveExceptionLog(ExceptionLog log)
        {
            return Db.Scalar<long>("INSERT INTO \"ExceptionLog\" (\"CommunicationLogId\", \"Message\", \"StackTrace\", \"CreatedAt\") VALUES (@CommunicationLogId, @Message, @StackTrace, @CreatedAt) RETURNING \"Id\"", log);
        }
    }
}
