/*
 * Groups the layers used to talk to a meter: application, transport, network and data link layer
 * objects, plus the application protocol.
 */
using System.Runtime.Serialization;
using Contracts.ProtocolsModels.ApplicationLayers;
using Contracts.ProtocolsModels.DataLinkLayers;
using Contracts.ProtocolsModels.NetworkLayers;
using Contracts.ProtocolsModels.TransportLayers;

namespace Contracts {

    [DataContract]
    public class MeterConnectionInterface {
        [DataMember]
        public BaseApplicationLayer applicationLayer { get; set; }

        [DataMember]
        public BaseTransportLayer transportLayer { get; set; }

        [DataMember]
        public BaseNetworkLayer networkLayer { get; set; }

        [DataMember]
        public BaseDataLinkLayer dataLinkLayer { get; set; }

        [DataMember]
        public ApplicationProtocol ApplicationProtocol { get; set; }

        /// <summary>
        /// Defaults to NoDcu, with dcu null. On its first call, Meter.getActiveConnectionInteface
        /// switches to dcu's own interface whenever dcu is non-null.
        /// </summary>
        [DataMember]
        public DirectToMeterOrThroughDc DirectToMeterOrThroughDc = DirectToMeterOrThroughDc.NoDcu;

        [DataMember]
        public Dcu dcu = null;
    }

}
