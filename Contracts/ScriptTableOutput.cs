/*
 * Output of a script table. Its scripts start as an empty list, while readingQualities stays null
 * until assigned.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Contracts {
    public class ScriptTableOutput {
        [DataMember]
        public List<ScriptOutput> scripts { get; set; }

        [DataMember]
        public List<ReadingQuality> readingQualities { get; set; }

        public ScriptTableOutput() {
            this.scripts = new List<ScriptOutput>();
        }

    }
}
