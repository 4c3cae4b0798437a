/*
 * Data contract with an optional start and end DateTime and an IP address string.
 */
using System;
using System.Runtime.Serialization;

namespace Contracts
{
    [DataContract]
    public class ServerInTheMiddleInfo
    {

        [DataMember]
        public DateTime? startTime { get; set; }

        [DataMember]
        public DateTime? endTime { get; set; }

        [DataMember]
        public string ipAddress { get; set; }
    }
}
