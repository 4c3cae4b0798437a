/*
 * Holds one process-wide object, built eagerly and reached only through Instance, that exposes
 * public lock objects, public result lists and the time of the last async acknowledgement. The
 * class never takes any of its locks itself, so code that touches a list must lock the right
 * object on its own.
 */
using Contracts;
using System;
using System.Collections.Generic;

namespace Hes.Models
{
    public sealed class ClientsRequestManager
    {
        /// <summary>
        /// Private so that Instance is the only instance; LastAsyncAckDateTime starts at
        /// construction time, in local time.
        /// </summary>
        private ClientsRequestManager()
        {
            this.LastAsyncAckDateTime = DateTime.Now;
        }
        public static ClientsRequestManager Instance { get { return _instance; } }

        private static ClientsRequestManager _instance = new ClientsRequestManager();

        public object lockHeadEndBasicClientsManager = new object();

        public object lockTariffClientsManager = new object();

        public object lockconnectDisconnectRequests = new object();

        public object lockKeyTransferClientsManager = new object();

        public object lockImageTransferClientsManager = new object();
        public object lockHeAsyncHexes = new object();

        public object lockreadyErrors = new object();

        public object lockconfigDeviceRequests = new object();

        public DateTime LastAsyncAckDateTime { get; set; }

        /// <summary>
        /// These lists have no synchronisation of their own, so concurrent writers must share one
        /// of the lock objects above.
        /// </summary>
        public List<BaseStateMachine> readyBaseStateMachines = new List<BaseStateMachine>();

        public List<HeadEndHexOutput> readyHeAsyncHexes = new List<HeadEndHexOutput>();

        public List<ImageTransferResultDetail> readyimageTransferResultDetails = new List<ImageTransferResultDetail>();

        public List<TariffResultDetail> readyTariffResultDetails = new List<TariffResultDetail>();

        public List<ConnectDisconnectResultDetail> readyConnectDisconnect = new List<ConnectDisconnectResultDetail>();

        public List<KeyTransferResultDetail> readyKeyTransferResultDetails = new List<KeyTransferResultDetail>();

        public List<ReadingQuality> readyErrors = new List<ReadingQuality>();


        public List<ConfigDeviceResultDetail> readyConfigDeviceDetails = new List<ConfigDeviceResultDetail>();
    }
}
