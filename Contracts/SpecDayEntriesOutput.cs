/*
 * Wraps special day entries, created empty by the constructor, with reading qualities that stay
 * null until assigned.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Contracts {

    public class SpecDayEntriesOutput {
        [DataMember]
        public SpecDayEntries specDayEntries { get; set; }

        [DataMember]
        public List<ReadingQuality> readingQualities { get; set; }

        public SpecDayEntriesOutput() {
            this.specDayEntries = new SpecDayEntries();
        }
    }

}
