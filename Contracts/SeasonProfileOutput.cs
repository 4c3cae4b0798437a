/*
 * Wraps a season profile, created empty by the constructor, with reading qualities that stay null
 * until assigned.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Contracts {

    public class SeasonProfileOutput {
        [DataMember]
        public SeasonProfile seasonProfile { get; set; }

        [DataMember]
        public List<ReadingQuality> readingQualities { get; set; }

        public SeasonProfileOutput() {
            this.seasonProfile = new SeasonProfile();
        }
    }

}
