/*
 * Wraps a list of DayProfile entries, created empty so it starts non-null.
 */
using System.Collections.Generic;

namespace Contracts
{
    public class DayProfileTable
    {
        public List<DayProfile> dayProfiles { get; set; }
        public DayProfileTable()
        {
            dayProfiles = new List<DayProfile>();
        }
    }
}
