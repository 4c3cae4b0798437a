/*
 * Data contract for one reading. It holds an id, a string value and a TLV value next to a SetTLV
 * flag, access selection and selector fields, capture, range and entry descriptors, a timestamp
 * string, the latest reading qualities, an optional response time, the MDM request type and a
 * priority.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using static Contracts.Enums;

namespace Contracts {

    [Serializable]
    [DataContract]
    public class Reading:IPrototype<Reading> {
        [DataMember]
        public long ReadingId { get; set; }

        [DataMember]
        public String Value { get; set; }

        [DataMember]
        public Boolean SetTLV { get; set; }

        [DataMember]
        public TLV ValueTLV { get; set; }

        [DataMember]
        public Access_Selection access_selection;

        [DataMember]
        public Access_Selector access_selector;

        [DataMember]
        public Capture_Definition capture_Definition { get; set; }

        [DataMember]
        public Range_descriptor range_Descriptor { get; set; }

        [DataMember]
        public Entry_Descriptor entry_Descriptor { get; set; }

        [DataMember]
        public String TimeStamp { get; set; }

        [DataMember]
        public List<ReadingQuality> LatestReadingQualities { get; set; }

        [DataMember]
        public DateTime? ResponseDateTime { get; set; }

        [DataMember]
        public MdmBasicRequestType mdmBasicRequestType { get; set; }

        /// <summary>
        /// Because of the field initializer, every Reading created with new starts at
        /// Priority.NORMAL.
        /// </summary>
        [DataMember]
        public Priority priority = Priority.NORMAL;


    }

}
