/*
 * Records that an email was sent for a transaction. Validation rejects a request whose email is
 * blank or whose TxnId is unset. Execution saves one log row with the current local time and marks
 * the response successful.
 */
using System;
using System.Collections.Generic;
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
    public class LogSendEmail<T, R> : TransformOperationBase<T, R>
        where T : LogSendEmailReq, new()
        where R : LogSendEmailRes, new()
    {
        protected override void ValidateRequest(T requestParameter)
        {
            // Both fields are required, and either one missing throws the same
            // InvalidTransactionId business exception.
            if (string.IsNullOrWhiteSpace(requestParameter.Email) || !requestParameter.TxnId.HasValue)
            {
                throw new SOLRANEXBusinessException(BusinessExceptionConstants.InvalidTransactionId);
            }
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            var entity = new SendEmailLogs
            {
                Email = requestParameter.Email,
                TxnId = requestParameter.TxnId.GetValueOrDefault(),
                RequestDateTime = DateTime.Now,
            };

            SendEmailLogsDBHelper.SaveSendEmailLogs(entity);

            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
