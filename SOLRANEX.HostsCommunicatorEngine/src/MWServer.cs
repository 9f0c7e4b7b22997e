/*
 * Gives the process one shared HostsFactory through MWServer.Instance. The factory reads the Host
 * table on first use, turning each row into a communicator and caching the list for later calls.
 * GetHost then looks up a host by HostID in that cached list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Constants;
using SOLRANEX.DBHelper;

namespace SOLRANEX.HostsCommunicatorEngine
{
    public class MWServer
    {
        private static MWServer _instance;

        public static MWServer Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MWServer();
                }
                return _instance;
            }
        }

        public HostsFactory HostsFactory { get; } = new HostsFactory();
    }

    /// <summary>
    /// The hosts of the Host table, read on first use: each row becomes the communicator its
    /// MessageFormat names, with the row's columns as its settings.
    /// </summary>
    public class HostsFactory
    {
        /// <summary>
        /// Only formats listed here are loaded. Three MoMo formats share MoMoPayCommunicator.
        /// </summary>
        private static readonly Dictionary<MessageFormat, Type> Communicators = new Dictionary<MessageFormat, Type>
        {
            [MessageFormat.ISO] = typeof(EBSCommunicator),
            [MessageFormat.FDSoap] = typeof(FDSoapCommuincator),
            [MessageFormat.MomoPayType] = typeof(MoMoPayCommunicator),
            [MessageFormat.ISO_TYPE_MoMoPay] = typeof(MoMoPayCommunicator),
            [MessageFormat.MOMOPayNotificationFormat] = typeof(MoMoPayCommunicator),
            [MessageFormat.SharedType] = typeof(BankNotificationCommunicator)
        };

        private List<HostsCommunicator> _hostsList;

        public List<HostsCommunicator> HostsList
        {
            get
            {
                // Runs one query per map entry, filtering on the format's int value. ISO rows
                // become new EBSCommunicator objects, separate from EBSCommunicator.Instance but
                // sharing its static connection.
                return _hostsList ?? (_hostsList = Communicators.SelectMany(c => Db.Query(c.Value, "SELECT * FROM \"Host\" WHERE \"MessageFormat\" = @format", new { format = (int)c.Key }))
                    .Cast<HostsCommunicator>().ToList());
            }
        }

        public HostsCommunicator GetHost(int hostId)
        {
            // Returns null when no host matches, and the first match if an id repeats.
            return HostsList.FirstOrDefault(h => h.HostID == hostId);
        }
    }
}
