/*
 * Carries one meter, its list of keys and a separate Kek key as a data contract extending
 * StartingState; the constructor fills all three with empty instances.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Contracts
{
    [DataContract]
    public class AMeterKeys: StartingState
    {
        [DataMember]
        public Meter meter { get; set; }
        [DataMember]
        public List<Key> keys { get; set; }
        [DataMember]
        public Key Kek { get; set; }
        public AMeterKeys() {
            meter = new Meter();
            keys = new List<Key>();
            Kek = new Key();
        }

    }
}
