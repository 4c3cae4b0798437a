/*
 * Runs the tariff write sequence for one meter and reads a meter's calendar objects back.
 * SetMeterTariffs calls the phases in a fixed order: special days, activity calendar, script table
 * through the injected IScriptTableManager, then activation. It stops at the first phase that
 * returns false. readAmeterCalender fetches six objects in one multiple Get and converts each
 * result, using the matching phase's fillByReading, into the caller's MeterTariffOutput.
 */
using Contracts;
using DALRETEC.Atomic.Core.Services;
using DALRETEC.Atomic.Tariff.Models;
using DALRETEC.Atomic.Tariff.Phases.CalendarPhases;
using DALRETEC.Atomic.Tariff.Phases.CalendarPhases.SubPhases;
using DALRETEC.Atomic.Tariff.Phases.SpecialDaysPhase;
using DALRETEC.Atomic.Tariff.Phases.TarrifsPhase;
using DALRETEC.Atomic.Tariff.ScriptTableFactoriesAndAbstraction;
using DALRETEC.Atomic.Tariff.TariffResultLogger;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.Tariff.Services
{
    public class TariffServices
    {

        ITariffLogger _iTariffLogger;
   
        IScriptTableManager _scriptTableManager;


        public TariffServices(ITariffLogger iTariffLogger,
           IScriptTableManager scriptTableManager)
        {
            _iTariffLogger = iTariffLogger;
            _scriptTableManager = scriptTableManager;
        }

        public async Task SetMeterTariffs(Guid requestId, MeterTariffParameter tariffParameter, Meter meter)
        {
            try
            {

                // The special-days phase is skipped entirely when there are no entries, so no
                // empty table is written.
                if (tariffParameter.SpecDayEntries.specialDayEntries.Count > 0)
                {
                    bool resSpecialDay = await new SpecialDays(this._iTariffLogger).set(meter, tariffParameter.SpecDayEntries, requestId);
                    if (resSpecialDay == false)
                    {
                        return;
                    }
                }
              
                //**///💼Calendar💼//**//
                bool resCalendar = await new ActivityCalendarPhase(this._iTariffLogger).set(
                    meter,
                   tariffParameter.Calendar,
                   tariffParameter.SeasonProfile,
                   tariffParameter.WeekProfileTable,
                    tariffParameter.DayProfileTable,
                    requestId);
               
                // An early return logs nothing here, so the completion message below is written
                // only when every phase succeeded.
                if (!resCalendar)
                {
                    return;
                }




                //**///📋Scritable PHASE📋//**//
                bool resScriptTablePhase 
                      = await this._scriptTableManager.set(this._iTariffLogger,
                              meter,
                              tariffParameter.ScriptList,
                              requestId
                              );
               
                // The script table is written after the calendar and before activation, so
                // activation runs only once both have been written successfully.
                if (!resScriptTablePhase)
                {
                    return;
                }

                /**////📶📶Activate Calendar📶📶//**/
                if (!string.IsNullOrEmpty(tariffParameter.activationTime))
                {
                    // A non-empty activationTime schedules activation at that time; an empty or
                    // null one takes the Start path instead.
                    bool resActivateCalendar =
                    await new ActivateCalendarPhase(this._iTariffLogger).SetActivationTime(meter, requestId, tariffParameter.activationTime);
                    if (!resActivateCalendar)
                    {
                        return;
                    }
                }
                else
                {
                    bool resActivateCalendar =
                   await new ActivateCalendarPhase(this._iTariffLogger).Start(meter, requestId);
                    if (!resActivateCalendar)
                    {
                        return;
                    }
                }

             this._iTariffLogger.log(true,"Tariff Setup Operation Is Complete");


            }
            catch (Exception e)
            {
                // Rethrows with the original stack. In sync mode the caller's catch around WhenAll
                // absorbs it; in async mode the task's own catch logs it.
                throw;
            }
        }

        public async Task readAmeterCalender(Meter meter, Reading specDaysReading,
            Reading calenderReading, Reading SeasonsTableReading,
            Reading WeeksTableReading, Reading DaysTableReaing, Reading scriptTableAndTariffNames,
            List<MeterTariffOutput> MeterTariffOutputs)
        {



            try
            {
                // The list order fixes the result order, so readings[0] to readings[5] below must
                // stay in the same sequence as these six entries.
                List<Reading> readings = await
                  BasicServices.multipleGetSetAction(
                      meter, new List<Reading>
                      {
                    specDaysReading,
                    calenderReading,
                    SeasonsTableReading,
                    WeeksTableReading,
                    DaysTableReaing,
                    scriptTableAndTariffNames
                      }, BasicServices.GetSetAction.Get, 0, false
                   );
                // FirstOrDefault returns null if no entry matches the meter, and the next line
                // then throws into the empty catch.
                MeterTariffOutput meterTariffOutput = MeterTariffOutputs.FirstOrDefault(m => m.meter == meter);
                // Fields are assigned one at a time, so an exception in a later fillByReading
                // leaves the earlier fields set and the later ones unset, and the empty catch
                // hides it.
                meterTariffOutput.SpecialDays = SpecialDays.fillByReading(readings[0]);
                meterTariffOutput.calender = CalendarNamePhase.fillByReading(readings[1]);
                meterTariffOutput.SeasonsTable = SeasonProfilePhase.fillByReading(readings[2]);

                meterTariffOutput.WeeksTable = WeekProfileTablePhase.fillByReading(meter, readings[3]);
                meterTariffOutput.DaysTable = DayProfileTablePhase.fillByReading(readings[4]);
                // The script-table part is decoded by the strategy chosen for the meter;
                // NoScriptTable returns null here.
                meterTariffOutput.scriptTableAndTariffNames = this._scriptTableManager.fillByReading(readings[5]);
            }
            catch (Exception e)
            {
            }

        }
    }
}
