/*
 * Contracts for an IP and port request on a set of meters. The input carries the meters, the IP
 * and port as strings, a guid and a sync or async mode. The results hold one detail per meter
 * under a request id, each with success, a message, the response time and a sent flag.
 */
using System;
using System.Collections.Generic;
using Contracts;
using System.Runtime.Serialization;

namespace Contracts
{
        [DataContract]
        public class IpPortInput
        {
            [DataMember]
            public List<Meter> meters { get; set; }
            [DataMember]
            public string Ip { get; set; }
            /// <summary>
            /// The port is kept as text, so no numeric range is checked here.
            /// </summary>
            [DataMember]
            public string Port { get; set; }
            [DataMember]
            public Guid guidInput { get; set; }
            [DataMember]
            public ServiceEnums.MdmRequestSyncAsyncType syncAsync { get; set; }
        }
        [DataContract]
        public class IpPortResultDetail
        {
            [DataMember]
            public Guid RequestId { get; set; }
            [DataMember]
            public long MeterTrackingCode { get; set; }
            [DataMember]
            public bool IsSuccessful { get; set; }
            [DataMember]
            public string Message { get; set; }
            [DataMember]
            public DateTime? ResponseToMdmDateTime { get; set; }
            [DataMember]
            public bool asyncSentFlag { get; set; } = false;


        }


        [DataContract]
        public class IpPortResults
        {
            [DataMember]
            public Guid RequestId { get; set; }
            [DataMember]
            public List<IpPortResultDetail> IpPortResultDetails { get; set; }

            /// <summary>
            /// Starts with an empty detail list so callers can add to it directly.
            /// </summary>
            public IpPortResults()
            {
                IpPortResultDetails = new List<IpPortResultDetail>();
            }
        }
    }
