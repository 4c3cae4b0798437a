/*
 * Handles the activity calendar's week profile table. set encodes the weeks with a
 * WeekProfileTableManipulations built for the meter, writes them to the passive table in one
 * request and reports success as a bool, logging instead of throwing. getReading prepares an
 * unsent Reading for the active or passive table. fillByReading decodes a returned Reading with
 * the same meter-dependent week layout, so reading needs the meter too, unlike the other calendar
 * parts.
 */
using System;
using System.Threading.Tasks;
using Contracts;
using DALRETEC.Atomic.Core;
using DALRETEC.Atomic.Core.Services;
using Data = Contracts.Data_Formats.Data;
using DALRETEC.Atomic.Tariff.Models;
using DALRETEC.Atomic.Tariff.TariffResultLogger;
namespace DALRETEC.Atomic.Tariff.Phases.CalendarPhases.SubPhases
{
    public class WeekProfileTablePhase
    {
        /// <summary>
        /// Used only by set to record rejected writes and exceptions.
        /// </summary>
        ITariffLogger _iTariffLogger;

        public WeekProfileTablePhase(ITariffLogger _iTariffLogger)
        {
            this._iTariffLogger = _iTariffLogger;
        }
        public async Task<bool> set(Meter meter,WeekProfileTable weekProfileTable,Guid requestId)
        {
            try
            {
                Capture_Definition CD_WeekProfileTable = new Capture_Definition
                {
                    class_id = MeterObjectsInformation.COSEM_WEEK_PROFILE_TABLE_PASSIVE.class_id,
                    attributeOrMethod_index = MeterObjectsInformation.COSEM_WEEK_PROFILE_TABLE_PASSIVE.attribute_id,
                    logical_name = MeterObjectsInformation.COSEM_WEEK_PROFILE_TABLE_PASSIVE.instance_id,
                };
                // A fresh converter is built for this meter, so the week layout follows its name.
                // A meter named with TFC or PRG gets the Saturday-first layout.
                TLV WeekProfileTableTLV = new WeekProfileTableManipulations(meter).toTLV(weekProfileTable);
                // One Set replaces the whole passive week profile table.
                var readingresult = await BasicServices.SingleGetSetAction(meter, new Reading
                {
                    capture_Definition = CD_WeekProfileTable,
                    ValueTLV = WeekProfileTableTLV
                }, BasicServices.GetSetAction.Set);
                // Only the newest quality entry is labelled; an empty list throws and the catch
                // returns false.
                readingresult.LatestReadingQualities[readingresult.LatestReadingQualities.Count - 1].AdditionalComment = "Setting Week Profile Table ";
                bool res = DALRETEC.Atomic.Common.ResultChecker.SingleCheckSuccess(readingresult);
                if (!res)
                {
                    // A rejected write logs the full quality list.
                    _iTariffLogger.log(readingresult.LatestReadingQualities, "Weeks Failed To Set");
                }
                return res;
            }
            catch(Exception )
            {
                // Exceptions, including a null meter name or table, are logged with a fixed
                // message and reported as false.
                _iTariffLogger.log(false, "Weeks Failed To Set");
                return false;
            }
        }
        /// <summary>
        /// The meter is needed here because the week layout used to decode depends on its name, as
        /// it does when writing.
        /// </summary>
        public static WeekProfileTableOutput fillByReading(Meter meter,Reading reading)
        {
            try
            {
                WeekProfileTableOutput output = new WeekProfileTableOutput();
                // Decoding runs only when a value is present; otherwise the qualities are
                // returned.
                if (reading.ValueTLV != null && reading.ValueTLV.val!=null )
                {
                    // Reading with a different meter than the one written could pick the other
                    // layout and misread the weeks.
                    output.weekProfileTable  = new WeekProfileTableManipulations(meter).fillByTlv(reading.ValueTLV);
                }
                else
                {
                    output.readingQualities = reading.LatestReadingQualities;
                }
                return output;
            }
            catch(Exception )
            {
                // Decoding errors are rethrown to the caller instead of becoming qualities.
                throw;
            }
        }
        public static Reading getReading(MeterTariffOutput.ActiveOrPassive activeOrPassive)
        {
            // The empty Capture_Definition remains when activeOrPassive matches neither value.
            Capture_Definition CD_WeekProfileTable = new Capture_Definition();
            if (activeOrPassive == MeterTariffOutput.ActiveOrPassive.Active)
            {
                CD_WeekProfileTable = new Capture_Definition
                {
                    class_id = MeterObjectsInformation.COSEM_WEEK_PROFILE_TABLE_ACTIVE.class_id,
                    attributeOrMethod_index = MeterObjectsInformation.COSEM_WEEK_PROFILE_TABLE_ACTIVE.attribute_id,
                    logical_name = MeterObjectsInformation.COSEM_WEEK_PROFILE_TABLE_ACTIVE.instance_id
                };
            }
            if (activeOrPassive == MeterTariffOutput.ActiveOrPassive.Passive)
            {
                CD_WeekProfileTable = new Capture_Definition
                {
                    class_id = MeterObjectsInformation.COSEM_WEEK_PROFILE_TABLE_PASSIVE.class_id,
                    attributeOrMethod_index = MeterObjectsInformation.COSEM_WEEK_PROFILE_TABLE_PASSIVE.attribute_id,
                    logical_name = MeterObjectsInformation.COSEM_WEEK_PROFILE_TABLE_PASSIVE.instance_id
                };
            }
            // Only the address is set; the value is left for the read to fill in.
            return new Reading
            {
                capture_Definition = CD_WeekProfileTable
            };
        }
    }
}
