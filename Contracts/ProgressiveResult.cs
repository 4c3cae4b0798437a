/*
 * Result of an operation reported in steps: a success flag, progress, info text and reading
 * qualities. The untyped value has no DataMember, so it stays out of the data contract. Both
 * constructors start with success false, an empty quality list, and a PercentageProgress without
 * counts, which reports 100 percent.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Contracts {
    [DataContract]
    public class ProgressiveResult {

        public object value { get; set; }

        [DataMember]
        public bool success { get; set; }

        [DataMember]
        public PercentageProgress percentageProgress { get; set; }

        [DataMember]
        public string info { get; set; }

        [DataMember]
        public List<ReadingQuality> readingQualities { get; set; }


        public ProgressiveResult() {
            percentageProgress = new PercentageProgress();
            success = false;
            readingQualities = new List<ReadingQuality>();
        }

        public ProgressiveResult(string info) {
            this.info = info;
            percentageProgress = new PercentageProgress();
            success = false;
            readingQualities = new List<ReadingQuality>();
        }

    }

}
