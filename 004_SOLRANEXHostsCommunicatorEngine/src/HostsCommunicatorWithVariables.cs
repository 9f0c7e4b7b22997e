using System;
using Framework.Manager;

namespace SOLRANEX.HostsCommunicatorEngine
{
    /// <summary>
    /// A communicator that also carries the id of the communication log its exchange belongs to,
    /// under which it logs exceptions.
    /// </summary>
    public abstract class HostsCommunicatorWithVariables : HostsCommunicator
    {
        public long CommunicationLogId { get; set; }

        public void LogException(Exception ex)
        {
            LogManager.LogException(ex, CommunicationLogId);
        }
    }
}
