/*
 * Serializable description of one captured value: class id, logical name, attribute or method
 * index, data index and reading type, marked as an IPrototype.
 */
using System;
using System.Runtime.Serialization;

namespace Contracts
{
    [DataContract]
    [Serializable]
    public class Capture_Definition : IPrototype<Capture_Definition>
    {
        [DataMember]
        public ushort class_id { get; set; }
        [DataMember]
        public string logical_name { get; set; }
        /// <summary>
        /// A signed byte, so the index ranges from -128 to 127.
        /// </summary>
        [DataMember]
        public sbyte attributeOrMethod_index { get; set; }
        [DataMember]
        public ushort data_index { get; set; }
        [DataMember]
        public TLV.ReadingType_HE_MDM readingtype { get; set; }

       
    }
}
