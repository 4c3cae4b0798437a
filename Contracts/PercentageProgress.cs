/*
 * Holds progress as a percentage along with the two counts it was computed from.
 */
using System.Runtime.Serialization;

namespace Contracts {
    [DataContract]
    public class PercentageProgress {

        [DataMember]
        public float percent { get; set; }

        [DataMember]
        public int realValue { get; set; }

        [DataMember]
        public int ofValue { get; set; }

        public PercentageProgress(int realValue, int ofValue) {
            this.realValue = realValue;
            this.ofValue = ofValue;
            // Example: 3 of 4 gives 300f / 4 = 75. Because this is float division, an ofValue of 0
            // gives infinity or NaN rather than an exception.
            percent = (realValue*100f)/ofValue;
        }

        public PercentageProgress() {
            percent = 100;
        }
    }

}
