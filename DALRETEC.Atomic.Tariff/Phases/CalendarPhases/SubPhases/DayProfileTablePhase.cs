/*
 * Handles the activity calendar's day profile table. set encodes the whole table with
 * DayProfileTableManipulations, writes it to the passive table in one request and reports success
 * as a bool, logging instead of throwing. getReading builds an unsent Reading for the active or
 * passive table. fillByReading decodes a returned Reading into a DayProfileTableOutput, or carries
 * the reading qualities when no value is present.
 */
using System;
using System.Threading.Tasks;
using Contracts;
using DALRETEC.Atomic.Core;
using DALRETEC.Atomic.Core.Services;
using DALRETEC.Atomic.Tariff.Models;
using DALRETEC.Atomic.Tariff.TariffResultLogger;
namespace DALRETEC.Atomic.Tariff.Phases.CalendarPhases.SubPhases
{
    public class DayProfileTablePhase
    {
        /// <summary>
        /// Used only by set to report rejected writes and exceptions.
        /// </summary>
        ITariffLogger _iTariffLogger;
        public DayProfileTablePhase(ITariffLogger _iTariffLogger)
        {
            this._iTariffLogger = _iTariffLogger;
        }
        public async Task<bool> set(Meter meter,DayProfileTable dayProfileTable,Guid requestId)
        {
            try
            {
                Capture_Definition CD_DayProfileTable = new Capture_Definition
                {
                    class_id = MeterObjectsInformation.COSEM_DAY_PROFILE_TABLE_PASSIVE.class_id,
                    attributeOrMethod_index = MeterObjectsInformation.COSEM_DAY_PROFILE_TABLE_PASSIVE.attribute_id,
                    logical_name = MeterObjectsInformation.COSEM_DAY_PROFILE_TABLE_PASSIVE.instance_id,
                };
                // The whole table becomes one array, each day profile a structure of id and action
                // list, so a single result decides success for every day.
                TLV dayProfileTableTLV = DayProfileTableManipulations.toTLV(dayProfileTable);
                // Sent with Set, overwriting the passive table attribute.
                var readingResult = await BasicServices.SingleGetSetAction(meter, new Reading
                {
                    capture_Definition = CD_DayProfileTable,
                    ValueTLV = dayProfileTableTLV,
                }, BasicServices.GetSetAction.Set);
                // Only the newest quality entry is labelled; an empty list throws and the catch
                // returns false.
                readingResult.LatestReadingQualities[readingResult.LatestReadingQualities.Count - 1].AdditionalComment = "Setting Day Profile Table ";
                bool res = DALRETEC.Atomic.Common.ResultChecker.SingleCheckSuccess(readingResult);
                if (!res)
                {
                    // A rejected write logs the full quality list.
                    _iTariffLogger.log(readingResult.LatestReadingQualities, "Days Failed To Set");
                }
                return res;
            }
            catch(Exception )
            {
                // Exceptions, including a null table or encoding errors, are logged without their
                // message and reported as false.
                _iTariffLogger.log(false, "Days Failed To Set");
                return false;
            }
        }
        public static DayProfileTableOutput fillByReading(Reading reading)
        {
            try
            {
                DayProfileTableOutput output = new DayProfileTableOutput();
                // Decoding runs only when a value exists; otherwise the qualities explain the
                // missing data.
                if (reading.ValueTLV != null && reading.ValueTLV.val!=null )
                {
                    // Parsing goes through the table, day and action converters in turn; any cast
                    // failure in them propagates.
                    output.dayProfileTable  = DayProfileTableManipulations.fillByTlv(reading.ValueTLV);
                }
                else
                {
                    output.readingQualities = reading.LatestReadingQualities;
                }
                return output;
            }
            catch(Exception )
            {
                // Errors are rethrown, so a malformed reply surfaces as an exception rather than
                // as qualities.
                throw;
            }
        }
        public static Reading getReading(MeterTariffOutput.ActiveOrPassive activeOrPassive)
        {
            // The default Capture_Definition remains if activeOrPassive matches neither branch.
            Capture_Definition CD_DayProifleTable = new Capture_Definition();
            if (activeOrPassive == MeterTariffOutput.ActiveOrPassive.Active)
            {
                CD_DayProifleTable = new Capture_Definition
                {
                    class_id = MeterObjectsInformation.COSEM_DAY_PROFILE_TABLE_ACTIVE.class_id,
                    attributeOrMethod_index = MeterObjectsInformation.COSEM_DAY_PROFILE_TABLE_ACTIVE.attribute_id,
                    logical_name = MeterObjectsInformation.COSEM_DAY_PROFILE_TABLE_ACTIVE.instance_id
                };
            }
            if (activeOrPassive == MeterTariffOutput.ActiveOrPassive.Passive)
            {
                CD_DayProifleTable = new Capture_Definition
                {
                    class_id = MeterObjectsInformation.COSEM_DAY_PROFILE_TABLE_PASSIVE.class_id,
                    attributeOrMethod_index = MeterObjectsInformation.COSEM_DAY_PROFILE_TABLE_PASSIVE.attribute_id,
                    logical_name = MeterObjectsInformation.COSEM_DAY_PROFILE_TABLE_PASSIVE.instance_id
                };
            }
            // Only the address is set; the value is left for the read to fill in.
            return new Reading
            {
                capture_Definition = CD_DayProifleTable
            };
        }
    }
}
