using System;
using System.Collections.Generic;
using Common.DbPropertyLayer;
using Framework.Manager;
using SOLRANEX.DBHelper;

namespace Framework.Core
{
    /// <summary>
    /// An operation: ExecuteOperation turns a request into a response. The log fields hold what
    /// came in and went out, inside and to the host, and SaveCommunicationLogsAndExceptionLogs
    /// writes them, with the exceptions met, into the database.
    /// </summary>
    public abstract class SOLRANEXOperationBase<T, R>
    {
        protected string InternalRequest { get; set; }
        protected string InternalResponse { get; set; }
        protected string ExternalRequest { get; set; }
        protected string ExternalResponse { get; set; }
        protected HashSet<ExceptionDetails> ListExceptionDetails { get; } = new HashSet<ExceptionDetails>();
        public int? MessageFormatId { get; set; }
        public int? MessageTypeId { get; set; }

        public abstract R ExecuteOperation(T requestParameter);

        public virtual CommunicationLog FillCommunicationLogObj(T request)
        {
            return new CommunicationLog { RequestDateTime = DateTime.Now.ToString() };
        }

        protected void SaveCommunicationLogsAndExceptionLogs(CommunicationLog communicationLog, out long communicationLogId)
        {
            communicationLog.ServiceName = communicationLog.ServiceName ?? GetType().Name;
            communicationLog.InternalRequest = InternalRequest;
            communicationLog.InternalResponse = InternalResponse;
            communicationLog.ExternalRequest = ExternalRequest;
            communicationLog.ExternalResponse = ExternalResponse;
            communicationLog.MessageFormatId = MessageFormatId;
            communicationLog.MessageTypeId = MessageTypeId;
            communicationLogId = LogDBHelper.SaveCommunicationLog(communicationLog);
            foreach (var exceptionDetails in ListExceptionDetails)
            {
                exceptionDetails.CommunicationLogId = communicationLogId;
                LogDBHelper.SaveExceptionDetails(exceptionDetails);
            }
            ListExceptionDetails.Clear();
        }
    }

    /// <summary>
    /// A PayLink operation: ValidateRequest, then BeforeExecute, then CallPWMSHost fill the
    /// response. An operation that overrides none of them is not implemented.
    /// </summary>
    public abstract class PayLinkOperationBase<T, R> : SOLRANEXOperationBase<T, R>
        where R : new()
    {
        protected List<string> errors = new List<string>();

        public virtual bool AllowAnonymous { get; set; }

        public override R ExecuteOperation(T requestParameter)
        {
            var responseParameter = new R();
            ValidateRequest(requestParameter);
            BeforeExecute(requestParameter, responseParameter);
            CallPWMSHost(requestParameter, responseParameter);
            return responseParameter;
        }

        protected virtual void ValidateRequest(T requestParameter)
        {
        }

        protected virtual void BeforeExecute(T requestParameter, R responseParameter)
        {
        }

        protected virtual void CallPWMSHost(T requestParameter, R responseParameter)
        {
            throw new NotImplementedException();
        }
    }
}
