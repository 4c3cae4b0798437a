/*
 * Input for a connect or disconnect request with seasons, weeks and days. Only RequestId and the
 * three lists carry DataMember; the immediate flag, the nullable ConnectOrDisconnect, the sync
 * mode and the meters do not.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Contracts {

    public class TfcConnectDisconnectInput {

        [DataMember]
        public Guid RequestId { get; set; }

        [DataMember]
        public List<SeasonDTO> Seasons { get; set; }
        
        [DataMember]
        public List<WeekDTO> Weeks { get; set; }

        [DataMember]
        public List<DayDTO> Days { get; set; }

        public bool imediately { get; set; }

        public ConnectDisconnectInput.ConnectDisconnect? ConnectOrDisconnect { get; set; }        

        public ServiceEnums.MdmRequestSyncAsyncType syncAsync { get; set; }

        public List<Meter> meters { get; set; }

    }

}
