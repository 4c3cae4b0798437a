/*
 * Data contract for a season given by name, week code and start date-time string.
 */
using System.Runtime.Serialization;

namespace Contracts {

    [DataContract]
    public class SeasonDTO {

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string WeekCode { get; set; }

        [DataMember]
        public string StartDateTime { get; set; }

    }

}
