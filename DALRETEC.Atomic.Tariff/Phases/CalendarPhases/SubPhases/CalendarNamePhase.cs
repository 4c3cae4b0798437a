/*
 * Handles the activity calendar's name. set writes the name to the passive calendar as an ASCII
 * octet string and reports whether the meter accepted it, logging failures instead of throwing.
 * For reading, getReading builds an unsent Reading addressed to the active or passive name.
 * fillByReading then turns a returned Reading into a CalendarOutput holding either the decoded
 * name or the reading qualities explaining why no value came back.
 */
using System;
using System.Threading.Tasks;
using Contracts;
using DALRETEC.Atomic.Core;
using DALRETEC.Atomic.Core.Services;
using DALRETEC.Atomic.Tariff.TariffResultLogger;
namespace DALRETEC.Atomic.Tariff.Phases.CalendarPhases.SubPhases
{
    public class CalendarNamePhase
    {
        /// <summary>
        /// The only state; set uses it to record failures.
        /// </summary>
        ITariffLogger _iTariffLogger;

        public CalendarNamePhase(ITariffLogger _iTariffLogger)
        {
            this._iTariffLogger = _iTariffLogger;
        }
        public async Task<bool> set(Meter meter,Calendar calendar,Guid requestId)
        {
            try
            {
                Capture_Definition CD_Calendar = new Capture_Definition
                {
                    class_id = MeterObjectsInformation.COSEM_CALENDAR_NAME_PASSIVE.class_id,
                    attributeOrMethod_index = MeterObjectsInformation.COSEM_CALENDAR_NAME_PASSIVE.attribute_id,
                    logical_name = MeterObjectsInformation.COSEM_CALENDAR_NAME_PASSIVE.instance_id,
                };
                // The length is the character count of calendar.name. A null calendar or name
                // throws here and is reported as a failed set.
                TLV tlvCalenderName = new TLV(Data_Formats.Data.octet_string, (uint)calendar.name.Length, calendar.name, TLV.ReadingType_HE_MDM.Ascii);
                var readngResult = await BasicServices.SingleGetSetAction(meter, new Reading
                {
                    capture_Definition = CD_Calendar,
                    ValueTLV = tlvCalenderName
                }, BasicServices.GetSetAction.Set);
                // Only the newest quality entry is labelled; an empty list throws and ends in the
                // catch.
                readngResult.LatestReadingQualities[readngResult.LatestReadingQualities.Count - 1].AdditionalComment = "Setting Calendar Name ";
                bool res = DALRETEC.Atomic.Common.ResultChecker.SingleCheckSuccess(readngResult);
                if (!res)
                {
                    // A rejected write logs the full quality list with a fixed message.
                    _iTariffLogger.log(readngResult.LatestReadingQualities, "Calendar Name Failed To Set");
                }
                return res;
            }
            catch(Exception )
            {
                // Exceptions are swallowed: the caller sees false and the log gets only the fixed
                // message.
                _iTariffLogger.log(false, "Calendar Name Failed To Set");
                return false;
            }
        }
        public static CalendarOutput fillByReading(Reading reading)
        {
            try
            {
                CalendarOutput output = new CalendarOutput();
                // A missing TLV or value means no data came back, so the qualities are passed on
                // instead of a name.
                if (reading.ValueTLV != null && reading.ValueTLV.val!=null )
                {
                    // The value arrives as a hex string and is converted back to ASCII text.
                    output.Calendar.name = Utility.ConvertHexStrToAsciiStr((reading.ValueTLV.val as string));
                }
                else
                {
                    output.readingQualities = reading.LatestReadingQualities;
                }
                return output;
            }
            catch(Exception )
            {
                // Unlike set, decoding errors here reach the caller.
                throw;
            }
        }
        public static Reading getReading(MeterTariffOutput.ActiveOrPassive activeOrPassive)
        {
            // Starts from an empty Capture_Definition, which the Reading keeps if activeOrPassive
            // is neither Active nor Passive.
            Capture_Definition CD_CalendarName = new Capture_Definition();
            if (activeOrPassive == MeterTariffOutput.ActiveOrPassive.Active)
            {
                CD_CalendarName = new Capture_Definition
                {
                    class_id = MeterObjectsInformation.COSEM_CALENDAR_NAME_ACTIVE.class_id,
                    attributeOrMethod_index = MeterObjectsInformation.COSEM_CALENDAR_NAME_ACTIVE.attribute_id,
                    logical_name = MeterObjectsInformation.COSEM_CALENDAR_NAME_ACTIVE.instance_id
                };
            }
            if (activeOrPassive == MeterTariffOutput.ActiveOrPassive.Passive)
            {
                CD_CalendarName = new Capture_Definition
                {
                    class_id = MeterObjectsInformation.COSEM_CALENDAR_NAME_PASSIVE.class_id,
                    attributeOrMethod_index = MeterObjectsInformation.COSEM_CALENDAR_NAME_PASSIVE.attribute_id,
                    logical_name = MeterObjectsInformation.COSEM_CALENDAR_NAME_PASSIVE.instance_id
                };
            }
            // Only the address is filled; ValueTLV is left unset.
            return new Reading {
                capture_Definition = CD_CalendarName
            };
        }
    }
}
