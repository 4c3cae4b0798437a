using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Contracts
{
    /// <summary>
    /// Result of a hex exchange: both byte strings plus qualities.
    /// </summary>
    [DataContract]
    public class HeadEndHexOutput
    {
        [DataMember]
        public Meter meter { get; set; }
        [DataMember]
        public List<ReadingQuality> readingQualities { get; set; }
        
        [DataMember]
        public bool totalSuccess { get; set; }
        [DataMember]
        public string sendBytesString { get; set; }
        [DataMember]
        public string receiveBytesString { get; set; }
        /// <summary>
        /// This has no DataMember attribute, so it is left out when the contract is serialized.
        /// </summary>
        public bool asyncSentFlag { get; set; } //since no need to do decryption when sending through MQTT this flag is set
    }
}
