/*
 * Serializable bundle of one Meter with its Readings and ServerInTheMiddleInfo entries, plus a
 * Guid and a dontRelease flag.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Contracts
{
    [DataContract]
    public class AmeterReadings
    {
        [DataMember]
        public Guid IdMeterReadings { get; set; } //at the time we build message, this is unknown
        [DataMember]
        public bool dontRelease { get; set; }
        [DataMember]
        public Meter Meter { get; set; }
        /// <summary>
        /// No constructor fills these lists, so Readings and ServerInTheMiddleInfos are null until
        /// a caller assigns them.
        /// </summary>
        [DataMember]
        public List<Reading> Readings { get; set; }
        [DataMember]
        public List<ServerInTheMiddleInfo> ServerInTheMiddleInfos { get; set; }
    }
}
