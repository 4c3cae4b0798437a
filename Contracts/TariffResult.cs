/*
 * Data contract of a request Guid and its per-meter tariff result details.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Contracts {

    [DataContract]
    public class TariffResult {
        [DataMember]
        public Guid RequestId { get; set; }
        
        [DataMember]
        public List<TariffResultDetail> TariffResultDetails { get; set; }

    }

}
