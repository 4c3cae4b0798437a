/*
 * Holds a list of special day entries, which the constructor creates empty.
 */
using System.Collections.Generic;

namespace Contracts {
    public class SpecDayEntries {
        public List<SpecDayEntry> specialDayEntries {
            get; set;
        }

        public SpecDayEntries() {
            this.specialDayEntries = new List<SpecDayEntry>();
        }
    }
}
