/*
 * Pairs a Calendar with its reading-quality list; readingQualities stays null until assigned.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Contracts
{
    [DataContract]
    public class CalendarOutput
    {
        [DataMember]
        public Calendar Calendar { get; set; }
        [DataMember]
        public List<ReadingQuality> readingQualities { get; set; }

        /// <summary>
        /// Only Calendar is created here, so it starts non-null and empty.
        /// </summary>
        public CalendarOutput()
        {
            this.Calendar = new Calendar();
        }
    }
}
