/*
 * Data contract recording a meter's name, its IP address string and the DateTime it was
 * registered.
 */
using System;
using System.Runtime.Serialization;

namespace Contracts {
    [DataContract]
    public class NewMeterAssociation {

        [DataMember]
        public string meterName { get; set; }

        [DataMember]
        public String meterIpAddress { get; set; }

        [DataMember]
        public DateTime registeredDateTime { get; set; }

    }

}
