/*
 * Holds one typed value as a type, a length and an untyped object, tagged with a
 * ReadingType_HE_MDM. It also carries register OBIS code and short value strings, which start
 * empty rather than null.
 */
using System;

namespace Contracts {
    [Serializable]
    public class TLV:IPrototype<TLV> {

        public Data_Formats.Data Type;
        public uint len;
        public Object val;
        public ReadingType_HE_MDM readingType { get; set; }

        public string registerObisCode = string.Empty;

        public string shortValue = string.Empty;

        public TLV(Data_Formats.Data type, uint len, object val) {
            Type = type;
            this.len = len;
            this.val = val;
            readingType = ReadingType_HE_MDM.Hex;
        }

        public TLV(Data_Formats.Data type, uint len, object val, ReadingType_HE_MDM readingType) {
            Type = type;
            this.len = len;
            this.val = val;
            this.readingType = readingType;
        }

        /// <summary>
        /// The three-argument constructor sets readingType to Hex. This one leaves it at Ascii, the
        /// enum's value 0, and leaves Type, len and val at their defaults.
        /// </summary>
        public TLV() {
            
        }

        public enum ReadingType_HE_MDM {
            Ascii,
            Hex,
            Time,
            GregorianDateTime,
            PersianDateTime,
            Date,
            DontCare
        }
    }
}
