/*
 * Batch of HeadEndHex items that share one RequestType.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Contracts
{
    [DataContract]
    public class HeadEndHexInput
    {
        [DataMember]
        public List<HeadEndHex> headEndHexes { get; set; }
        [DataMember]
        public ServiceEnums.RequestTypeEnum RequestType { get; set; } //1 
    }
}
