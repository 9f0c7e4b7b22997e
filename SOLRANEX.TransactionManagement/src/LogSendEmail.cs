/*
 * Fixes LogSendEmail to its base request and response types, so it can be built without type
 * arguments.
 */
using SOLRANEX.DBHelper;
using Common.Message.TransactionMessages;
using Framework.Core;
using Framework.Definitions;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Constants;
using Framework.Definitions.Transform;

namespace SOLRANEX.TransactionManagement
{
    public class LogSendEmail : LogSendEmail<LogSendEmailReq, LogSendEmailRes>
    {
        public LogSendEmail()
            : base()
        {
        }
    }
}
