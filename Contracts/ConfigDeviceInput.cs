using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Contracts
{
    /// <summary>
    /// Request to apply one config string to a set of meters.
    /// </summary>
    [DataContract]
    public class ConfigDeviceInput
    {
        [DataMember]
        public List<Meter> meters { get; set; }
        [DataMember]
        public string configStr{ get; set; }
        /// <summary>
        /// The request is later answered with ReqId equal to this value.
        /// </summary>
        [DataMember]
        public Guid guidInput { get; set; } //once after request is in ATOMIC then it returns with ReqId = this Id
        [DataMember]
        public ServiceEnums.MdmRequestSyncAsyncType syncAsync { get; set; }

    }
}
