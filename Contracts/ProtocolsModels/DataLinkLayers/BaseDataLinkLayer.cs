using System.Runtime.Serialization;

namespace Contracts.ProtocolsModels.DataLinkLayers
{
    /// <summary>
    /// Data link layer settings of a meter connection interface. Nothing reads any yet.
    /// </summary>
    [DataContract]
    public class BaseDataLinkLayer
    {
    }
}
