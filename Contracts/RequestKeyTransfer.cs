/*
 * Key transfer request and results. The input pairs per-meter key sets with a parent guid and a
 * sync or async mode. The result collects one detail per meter under that guid, each with success,
 * a message, the response time and a sent flag.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
namespace Contracts
{
    [DataContract]
    public class KeyTransferInput
    {
        [DataMember]
        public List<AMeterKeys> metersKeys { get; set; }
        [DataMember]
        public Guid guidParent { get; set; }
        [DataMember]
        public ServiceEnums.MdmRequestSyncAsyncType syncAsync { get; set; }

    }
    [DataContract]
    public class KeyTransferResult
    {
        [DataMember]
        public Guid guidParent { get; set; }
        [DataMember]
        public List<KeyTransferResultDetail> keyTransferResultDetails { get; set; }
        /// <summary>
        /// Ensures an empty list for instances built in code, so callers can add details directly.
        /// </summary>
        public KeyTransferResult()
        {
            keyTransferResultDetails = new List<KeyTransferResultDetail>();
        }
    }

    [DataContract]
    public class KeyTransferResultDetail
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
        /// <summary>
        /// Has no initializer and starts false as the bool default.
        /// </summary>
        [DataMember]
        public bool asyncSentFlag { get; set; } 
    }



}
