/*
 * Pairs a DayProfileTable with reading qualities; the table starts empty, and readingQualities
 * stays null until assigned.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;


namespace Contracts
{
    public class DayProfileTableOutput
    {
        [DataMember]
        public DayProfileTable dayProfileTable { get; set; }
        [DataMember]
        public List<ReadingQuality> readingQualities { get; set; }
        public DayProfileTableOutput()
        {
            dayProfileTable = new DayProfileTable();
        }

    }
}
