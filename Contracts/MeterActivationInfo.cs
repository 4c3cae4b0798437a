/*
 * Data contract that pairs a meter with a list of activation time strings and a flag for immediate
 * activation.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace Contracts {

    [DataContract]
    public class MeterActivationInfo {

        [DataMember]
        public Meter meter { get; set; }

        [DataMember]
        public List<String> activationTimes{ get; set; }

        [DataMember]
        public Boolean immediately{ get; set; }

    }

}
