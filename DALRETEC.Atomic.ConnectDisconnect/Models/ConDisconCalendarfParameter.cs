/*
 * Holds the season, week and day tables and the script list that Cast builds from a request, which
 * are passed on to the calendar writer.
 */
using Contracts;
using DALRETEC.Atomic.Tariff.Models;
using System.Collections.Generic;

namespace DALRETEC.Atomic.ConnectDisconnect.Models
{
    public class ConDisconCalendarfParameter
    {
        public SeasonProfile SeasonProfile { get; set; }
        public WeekProfileTable WeekProfileTable { get; set; }
        public DayProfileTable DayProfileTable { get; set; }
        public IList<ScriptAction> ScriptList { get; set; }
        public string activationTime { get; set; }
    }
}
