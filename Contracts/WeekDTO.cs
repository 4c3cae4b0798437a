using System.Runtime.Serialization;

namespace Contracts
{
    /// <summary>
    /// The text form of a week as received in a tariff or connect-disconnect request: its code and
    /// the DayDTO.DayCode each weekday runs.
    /// </summary>
    [DataContract]
    public class WeekDTO
    {
        [DataMember]
        public string WeekCode { get; set; }
        [DataMember]
        public byte SatDayCode { get; set; }
        [DataMember]
        public byte SunDayCode { get; set; }
        [DataMember]
        public byte MonDayCode { get; set; }
        [DataMember]
        public byte TueDayCode { get; set; }
        [DataMember]
        public byte WedDayCode { get; set; }
        [DataMember]
        public byte ThuDayCode { get; set; }
        [DataMember]
        public byte FriDayCode { get; set; }
    }
}
