/*
 * Defines the connect or disconnect request and its results. The input names the relay action, the
 * target meters, a guid and a sync or async mode. The result groups one detail per meter under a
 * request id, and each detail records success, a message, the response time and a sent flag.
 */
using System;
using System.Collections.Generic;
using Contracts;
using System.Runtime.Serialization;

namespace Contracts
{
    [DataContract]
    public class ConnectDisconnectInput
    {
        /// <summary>
        /// RelayActionEnum
        /// </summary>
        public enum ConnectDisconnect
        {
            Connect = 0,
            Disconnect = 1,
        }
        [DataMember]
        public ConnectDisconnect connectOrDisconnect { get; set; }
        [DataMember]
        public List<MeterActivationInfo> meterActivationInfos { get; set; }
        [DataMember]
        public Guid guidImageTransferInput { get; set; }
        [DataMember]
        public ServiceEnums.MdmRequestSyncAsyncType syncAsync { get; set; }

    }

    [DataContract]
    public class ConnectDisconnectResult
    {
        [DataMember]
        public Guid RequestId { get; set; }
        [DataMember]
        public List<ConnectDisconnectResultDetail> ConnectDisconnectResultDetails { get; set; }

        /// <summary>
        /// The constructor gives instances built in code an empty, non-null list. Deserialization
        /// does not run it.
        /// </summary>
        public ConnectDisconnectResult()
        {
            ConnectDisconnectResultDetails = new List<ConnectDisconnectResultDetail>();
        }
    }
    [DataContract]
    public class ConnectDisconnectResultDetail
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
}
