/*
 * Fault payload that reports a boolean result together with a short message and a longer
 * description.
 */
using System.Runtime.Serialization;

namespace Contracts
{
    [DataContract]
    public class MasterFault
    {
        [DataMember]
        public bool Result { get; set; }
        [DataMember]
        public string Message { get; set; }
        [DataMember]
        public string Description { get; set; }
    }
}
