/*
 * Row shapes for message, exception and communication logs, saved by LogDBHelper through Db.Save
 * with a long Id that is 0 until the insert sets it.
 */
using System;

namespace Common.DbPropertyLayer
{
    public class MessageLog
    {
        public long Id { get; set; }
        public string Message { get; set; }
        public int Category { get; set; }
        public DateTime CreatedAt { get; set; }
    }

    public class ExceptionDetails
    {
        public ExceptionDetails() { }

        /// <summary>
        /// Keeps the short message and the full ToString text, which holds the type, message, stack
        /// trace and inner exceptions; CreatedAt is local time. A null ex throws.
        /// </summary>
        public ExceptionDetails(Exception ex)
        {
            Message = ex.Message;
            StackTrace = ex.ToString();
            CreatedAt = DateTime.Now;
        }

        public long Id { get; set; }
        public long CommunicationLogId { get; set; }
        public string Message { get; set; }
        public string StackTrace { get; set; }
        public DateTime CreatedAt { get; set; }
    }

    /// <summary>
    /// One operation's exchange: what came in and went out, inside and to the host.
    /// </summary>
    public class CommunicationLog
    {
        public long Id { get; set; }
        public string ServiceName { get; set; }
        /// <summary>
        /// Held as text, not as a DateTime.
        /// </summary>
        public string RequestDateTime { get; set; }
        public long? MerchantRefId { get; set; }
        public int? TerminalNodeId { get; set; }
        public long? TransactionLogId { get; set; }
        public string InternalRequest { get; set; }
        public string InternalResponse { get; set; }
        public string ExternalRequest { get; set; }
        public string ExternalResponse { get; set; }
        public int? MessageFormatId { get; set; }
        public int? MessageTypeId { get; set; }
        public long ElapsedTime { get; set; }
        public int Status { get; set; }
        public string ResponseCode { get; set; }
        public string ResponseDescription { get; set; }
    }
}
