/*
 * Serializable record that pairs a day code byte with the list of register switch entries for that
 * day.
 */
using System.Collections.Generic;
using Contracts;
using System.Runtime.Serialization;

namespace Contracts
{
    [DataContract]
    public class DayDTO
    {
        [DataMember]
        public byte DayCode { get; set; }
        [DataMember]
        public List<RegistersSwitchDTO> RegistersSwitchs { get; set; }
    }
}
