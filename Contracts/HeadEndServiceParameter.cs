/*
 * Request envelope for the head-end service. It ties a request id, its time and type to the
 * meters' readings, and adds the response outcome plus retry, timeout and sequential or parallel
 * settings.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Contracts
{
    [DataContract]
    public class HeadEndServiceParameter
    {
        [DataMember]
        public Guid RequestId { get; set; }
        [DataMember]
        public List<AmeterReadings> MetersReadings { get; set; }
        [DataMember]
        public ServiceEnums.RequestTypeEnum RequestType { get; set; }
        [DataMember]
        public DateTime RequestDateTime { get; set; }
        [DataMember]
        public ServiceEnums.ResponseTypeEnum ResponseType { get; set; }
        [DataMember]
        public string ResponseMessage { get; set; }
        [DataMember]
        public byte RetryAttempt { get; set; }
        /// <summary>
        /// A public field that starts at -1 for objects built in code. DataContractSerializer skips
        /// initializers when deserializing, so if the member is missing from the payload it reads
        /// as 0. MaxRetrys behaves the same way.
        /// </summary>
        [DataMember]
        public int TimeOutMinutes = -1;
        [DataMember]
        public ServiceEnums.SequentialOrParallel SequentialOrParallel { get; set; }
        [DataMember]
        public int MaxRetrys = -1;
    }
}
