/*
 * Data contract for a special day: a date string, a byte day code and a yearly-recurrence flag.
 */
using System.Runtime.Serialization;

namespace Contracts {

    [DataContract]
    public class SpecialDayDTO {

        [DataMember]
        public string AffectedDate { get; set; }

        [DataMember]
        public byte DayCode { get; set; }

        [DataMember]
        public bool OccursEveryYear { get; set; }

    }

}
