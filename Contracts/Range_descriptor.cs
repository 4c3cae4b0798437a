/*
 * Data contract for a range selection. It holds a restricting Capture_Definition, from and to
 * bytes with from_Value and to_Value strings, and a list of selected Capture_Definition values. It
 * implements IPrototype<Range_descriptor> and is also marked Serializable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Contracts
{
    [Serializable]
    [DataContract]
    public class Range_descriptor:IPrototype<Range_descriptor>
    {
        [DataMember]
        public Capture_Definition restrictingObject {get;set;}

        [DataMember]
        public byte from {get;set;}

        [DataMember]
        public string from_Value { get; set; }

        [DataMember]
        public byte to {get;set;}

        [DataMember]
        public string to_Value { get; set; }

        [DataMember]
        public List<Capture_Definition> selectedValues {get;set;}
    }
}
