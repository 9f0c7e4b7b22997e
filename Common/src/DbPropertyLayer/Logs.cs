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

    public class ExceptionLog
    {
        public long Id { get; set; }
        public long CommunicationLogId { get; set; }
        public string Message { get; set; }
        public string StackTrace { get; set; }
        public DateTime CreatedAt { get; set; }
    }
}
