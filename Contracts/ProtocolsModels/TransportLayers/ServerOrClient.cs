using System.Runtime.Serialization;

namespace Contracts.ProtocolsModels.TransportLayers
{
    /// <summary>
    /// The head-end's role on the connection: Client dials the meter at its address and port;
    /// Server waits for the meter to connect.
    /// </summary>
    [DataContract]
    public enum ServerOrClient
    {
        [EnumMember]
        Server,
        [EnumMember]
        Client
    }
}
