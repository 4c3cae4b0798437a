/*
 * Data contract of two strings: a starting state and its input data text.
 */
using System.Runtime.Serialization;

namespace Contracts {

    [DataContract]
    public class StartingState {

        [DataMember]
        public string startingState { get; set; }

        [DataMember]
        public string jsonStartingStateInputData { get; set; }

    }

}
