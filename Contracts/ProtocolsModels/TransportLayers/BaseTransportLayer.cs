using System.Runtime.Serialization;

namespace Contracts.ProtocolsModels.TransportLayers
{
    /// <summary>
    /// Transport layer settings: the head-end's role and the port of the meter or dcu.
    /// </summary>
    [DataContract]
    public class BaseTransportLayer
    {
        [DataMember]
        public ServerOrClient BeltemexClientServerRole { get; set; }

        /// <summary>
        /// The port dialled when the head-end is the client.
        /// </summary>
        [DataMember]
        public int ServerPort { get; set; }
    }
}
