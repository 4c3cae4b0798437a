/*
 * Data contract grouping per-meter key result details under one parent Guid. The constructor
 * starts the detail list empty, so details can be added at once.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Contracts {

    [DataContract]
    public class MetersKeysResults {

        [DataMember]
        public Guid guidParent { get; set; }

        [DataMember]
        public List<AmeterKeysResultDetail> metersKeysResultDetails{ get; set; }


        public MetersKeysResults() {
            metersKeysResultDetails = new List<AmeterKeysResultDetail>();
            
        }
	}

	
}
