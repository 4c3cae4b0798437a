/*
 * Per-meter tariff outcome: request Guid, meter tracking code, success flag, Error message and
 * optional response time. Unlike ReadingQuality's flag, asyncSentFlag here is a DataMember and is
 * serialized.
 */
using System;
using System.Runtime.Serialization;

namespace Contracts {

    [DataContract]
    public class TariffResultDetail {
        [DataMember]
        public Guid RequestId { get; set; }

        [DataMember]
        public long MeterTrackingCode { get; set; }
        
        [DataMember]
        public bool IsSuccessful { get; set; }

        [DataMember]
        public Error Message { get; set; }

        [DataMember]
        public DateTime? ResponseToMdmDateTime { get; set; }

        [DataMember]
        public bool asyncSentFlag { get; set; }
    }

}
