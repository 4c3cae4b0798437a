/*
 * Serializable fault record holding a result flag, a message, a description and the IP address it
 * concerns.
 */
using System.Runtime.Serialization;

namespace Contracts
{
    [DataContract]
    public class AtomicFault
    {
        [DataMember]
        public bool Result { get; set; }
        [DataMember]
        public string Message { get; set; }
        [DataMember]
        public string Description { get; set; }
        [DataMember]
        public string AtomicIpAddress { get; set; }
    }
}
