using System.Collections.Generic;

namespace Contracts
{
    /// <summary>
    /// A list of week profiles, created empty so it is never null.
    /// </summary>
    public class WeekProfileTable
    {
        public List<WeekProfile> weeks { get; set; }
        public WeekProfileTable()
        {
            weeks = new List<WeekProfile>();
        }
    }
}
