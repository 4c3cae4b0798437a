/*
 * Serializable bounds that pick a span of entries, from_entry to to_entry, and of selected values,
 * from_selected_value to to_selected_value, marked as an IPrototype.
 */
using System;
using System.Runtime.Serialization;

namespace Contracts
{
    [DataContract]
    [Serializable]
    public class Entry_Descriptor : IPrototype<Entry_Descriptor>
    {
        [DataMember]
        public uint from_entry { get; set; }
        [DataMember]
        public uint to_entry { get; set; }
        [DataMember]
        public ushort from_selected_value { get; set; }
        [DataMember]
        public ushort to_selected_value { get; set; }


    }
}
