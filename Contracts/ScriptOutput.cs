/*
 * A script with a ushort identifier and its action outputs. The constructor starts actions as an
 * empty list, so callers can add to it directly.
 */
using System.Collections.Generic;

namespace Contracts {
    public class ScriptOutput {

        [System.Runtime.Serialization.DataMemberAttribute]
        public ushort script_identifier {
            get;
            set;
        }

        [System.Runtime.Serialization.DataMemberAttribute]
        public List<ActionSpecificationOutput> actions {
            get;
            set;
        }

        public ScriptOutput() {
            this.actions = new List<ActionSpecificationOutput>();
        }

    }
}
