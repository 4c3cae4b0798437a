/*
 * Bundles everything one tariff write uses: input parameters, special days, the calendar, the
 * season, week and day tables, the script actions, and an activation time held as a string.
 */
using Contracts;
using System.Collections.Generic;
namespace DALRETEC.Atomic.Tariff.Models
{
    public class MeterTariffParameter
    {
        public HeadEndServiceParameter InputParam { get; set; }
        public SpecDayEntries SpecDayEntries { get; set; }
        public Calendar Calendar { get;set; }
       public SeasonProfile SeasonProfile { get; set; }
        public WeekProfileTable WeekProfileTable { get; set; }
        public DayProfileTable DayProfileTable { get; set; }
        public IList<ScriptAction> ScriptList { get; set; }
        public string activationTime { get; set; }
    }
}
