using System.Net;
using System.Runtime.Serialization;

namespace Contracts.ProtocolsModels.NetworkLayers
{
    /// <summary>
    /// Network layer settings: the address of the meter or dcu to dial.
    /// </summary>
    [DataContract]
    public class BaseNetworkLayer
    {
        /// <summary>
        /// An IPAddress is not a data contract, so the address travels as its text, under the
        /// name ServertIp.
        /// </summary>
        [DataMember(Name = "ServertIp")]
        private string servertIp;

        /// <summary>
        /// Parsed from the text on every get, so a bad text throws here; null when no address is
        /// set.
        /// </summary>
        public IPAddress ServertIp
        {
            get { return servertIp == null ? null : IPAddress.Parse(servertIp); }
            set { servertIp = value == null ? null : value.ToString(); }
        }
    }
}
