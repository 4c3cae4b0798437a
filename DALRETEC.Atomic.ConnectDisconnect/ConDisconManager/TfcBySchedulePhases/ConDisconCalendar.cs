/*
 * Writes the connect/disconnect calendar to a meter in three ordered sub-phases: season profile,
 * week profile table and day profile table. Each sub-phase is its own object and shares the logger
 * and request GUID. The first phase that reports false ends the sequence with false, so the later
 * tables are not written, and exceptions are rethrown to the caller.
 */
using Hes.Models.ConnectDisconnect;
using System;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.ConnectDisconnect.ConDisconManager.TfcBySchedulePhases
{
    public class ConDisconCalendar
    {
        IConnectDisconnectLogger connectDisconnectLogger;
        Guid guid;

        public ConDisconCalendar(IConnectDisconnectLogger connectDisconnectLogger , Guid guid)
        {
            this.connectDisconnectLogger = connectDisconnectLogger;
            this.guid = guid;
        }

        internal async Task<bool> set(Contracts.Meter meter , Contracts.SeasonProfile seasonProfile , Contracts.WeekProfileTable weekProfileTable ,
            Contracts.DayProfileTable dayProfileTable)
        {
            try
            {
                // 1) SeasonProfile
                if (! await new ConDisconCalendarSubPhases.ConDisconSeasons(connectDisconnectLogger, guid).
                    set(meter, seasonProfile))
                    return false;

                // 2) WeekProfileTable
                if (! await new ConDisconCalendarSubPhases.ConDisconWeeks(connectDisconnectLogger, guid).
                    set(meter, weekProfileTable))
                    return false;

                // 3) DayProfileTable
                if (! await new ConDisconCalendarSubPhases.ConDisconDayProfileTable(connectDisconnectLogger, guid).
                    set(meter, dayProfileTable))
                    return false;

                // Reached only when all three tables were accepted.
                return true;
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
