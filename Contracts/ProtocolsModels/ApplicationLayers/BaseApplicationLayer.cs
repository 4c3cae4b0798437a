using System.Runtime.Serialization;

namespace Contracts.ProtocolsModels.ApplicationLayers
{
    /// <summary>
    /// Application layer settings of a meter connection interface. Nothing reads any yet.
    /// </summary>
    [DataContract]
    public class BaseApplicationLayer
    {
    }
}
