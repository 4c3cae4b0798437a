using System.Collections.Generic;
using System.Runtime.Serialization;


namespace Contracts
{
    /// <summary>
    /// Week profile table with read qualities; the table is created empty by the constructor.
    /// </summary>
    public class WeekProfileTableOutput
    {
        [DataMember]
        public WeekProfileTable weekProfileTable { get; set; }
        [DataMember]
        public List<ReadingQuality> readingQualities { get; set; }
        public WeekProfileTableOutput()
        {
            weekProfileTable = new WeekProfileTable();
        }

    }
}
