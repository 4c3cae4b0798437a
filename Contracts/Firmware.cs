/*
 * Describes a firmware image to send. It holds the image bytes, an identifier, a version and a
 * serial number, plus two nested enums that classify which group and which part type the image
 * targets.
 */
using System;
using System.Collections.Generic;
using Contracts;
using System.Runtime.Serialization;

namespace Contracts
{
    [DataContract]
    public class Firmware
    {
        /// <summary>
        /// Group identification: bit string with length of 3bits.
        /// </summary>
        public enum GroupIdentification
        {
            /// <summary>
            /// All eight values from 0 to 7 are used, which covers the whole 3-bit range named in
            /// the summary.
            /// </summary>
            NotUsed = 0,
            PLC_Parts = 1,
            CommunicationModule_GPRS = 2,
            OnePMeterParts = 3,
            DataConcentrator = 4,
            ThreeP_DC = 5,
            ThreeP_CT = 6,
            ThreeP_CT_PT = 7,
        }
        /// <summary>
        /// Type identification: enumeration with length of 5 bits.
        /// </summary>
        public enum TypeIdentification
        {
            /// <summary>
            /// Only 0 to 2 are defined, out of the 32 values that 5 bits allow.
            /// </summary>
            MetrologyParts = 0,
            ApplicationParts = 1,
            Reserved = 2,
        }
        [DataMember]
        public string imageIdentifier { get; set; }
        [DataMember]
        public List<byte> imageBytes { get; set; }
        [DataMember]
        public GroupIdentification groupIdentification { get; set; }
        [DataMember]
        public TypeIdentification typeIdentification { get; set; }
        [DataMember]
        public byte SerialNumber { get; set; }
        [DataMember]
        public string version { get; set; }

    }
}
