/*
 * Holds a list of Season entries, which the constructor creates empty.
 */
using System.Collections.Generic;

namespace Contracts {
    public class SeasonProfile {
        public List<Season> seasons {
            get; set;
        }

        public SeasonProfile() {
            this.seasons = new List<Season>();
        }
    }
}
