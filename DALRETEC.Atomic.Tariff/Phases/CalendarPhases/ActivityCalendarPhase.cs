/*
 * Writes a complete passive activity calendar in four ordered steps: calendar name, season
 * profile, week profile table, then day profile table. Each step runs through its own sub-phase,
 * and all sub-phases share the same logger.
 */
using System;
using DALRETEC.Atomic.Core.Services;
using System.Threading.Tasks;
using Contracts;
using DALRETEC.Atomic.Core;
using DALRETEC.Atomic.Tariff.TariffResultLogger;
using DALRETEC.Atomic.Tariff.Phases.CalendarPhases.SubPhases;
using DALRETEC.Atomic.Tariff.Models;
namespace DALRETEC.Atomic.Tariff.Phases.CalendarPhases
{
    public class ActivityCalendarPhase
    {
        /// <summary>
        /// Passed to every sub-phase so their failures land in the same log.
        /// </summary>
        ITariffLogger _iTariffLogger;
        public ActivityCalendarPhase(ITariffLogger iTariffLogger)
        {
            _iTariffLogger = iTariffLogger;
        }
        public async Task<bool> set(Meter meter,Calendar calendar, SeasonProfile seasonProfile, WeekProfileTable weekProfileTable, DayProfileTable dayProfileTable, Guid requestId)
        {
            try
            {
                //step 1
                if (!await new CalendarNamePhase(_iTariffLogger).set(meter, calendar, requestId)) { return false;  }
                //step 2
                if (!await new SeasonProfilePhase(_iTariffLogger).set(meter, seasonProfile, requestId)) { return false; }
                //step 3
                if (!await new WeekProfileTablePhase(_iTariffLogger).set(meter, weekProfileTable, requestId)) { return false; }
                //step 4
                if (!await new DayProfileTablePhase(_iTariffLogger).set(meter, dayProfileTable, requestId)) { return false; }

                // Reached only when all four sub-phases report success.
                return true;
            }
            catch(Exception ex)
            {
                // Anything a sub-phase lets escape is logged here and turned into false.
                _iTariffLogger.log(false, " ActivityCalendarPhase Setting Failed " + ex.Message);
                return false;
            }
        }
    }
}
