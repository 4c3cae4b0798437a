/*
 * Defines serializable result contracts for device configuration. ConfigDeviceResults groups
 * per-meter ConfigDeviceResultDetail entries under one request Guid. ConfigKeyValue is a plain
 * pair of key and value strings.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Contracts
{
    [DataContract]
    public class ConfigDeviceResultDetail
    {
        [DataMember]
        public Guid RequestId { get; set; }
        /// <summary>
        /// Each detail names its meter by this tracking number, alongside the shared RequestId.
        /// </summary>
        [DataMember]
        public long MeterTrackingCode { get; set; }
        [DataMember]
        public bool IsSuccessful { get; set; }
        [DataMember]
        public string Message { get; set; }

        /// <summary>
        /// Null until a time is assigned.
        /// </summary>
        [DataMember]
        public DateTime? ResponseToMdmDateTime { get; set; }

        [DataMember]
        public bool asyncSentFlag { get; set; } //since no need to do decryption when sending through MQTT this flag is set
    }
    [DataContract]
    public class ConfigKeyValue
    {
        [DataMember]
        public string key { get; set; }
        [DataMember]
        public string val { get; set; }
    }

    [DataContract]
    public class ConfigDeviceResults
    {
        [DataMember]
        public Guid RequestId { get; set; }
        [DataMember]
        public List<ConfigDeviceResultDetail> ConfigDeviceResultDetails { get; set; }

        /// <summary>
        /// The detail list starts empty rather than null, so entries can be added straight away;
        /// RequestId starts as Guid.Empty.
        /// </summary>
        public ConfigDeviceResults() {
            ConfigDeviceResultDetails = new List<ConfigDeviceResultDetail>();
        }
    }
}
