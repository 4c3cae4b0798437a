/*
 * Writes and reads a meter's special-days table. set encodes the entries to TLV and writes them to
 * the passive table object; it logs failures through the injected tariff logger and reports them
 * as false instead of throwing. getReading builds an unsent request for either the active or the
 * passive table. fillByReading turns the answered Reading into an output that carries either the
 * decoded entries or, when no value came back, the reading qualities.
 */
using Contracts;
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Core;
using DALRETEC.Atomic.Core.Services;
using DALRETEC.Atomic.Tariff.Models;
using System;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.Tariff.Phases.SpecialDaysPhase
{
    public class SpecialDays
    {
        /// <summary>
        /// One logger serves every set call on this instance, and only failures are logged to it.
        /// </summary>
        private TariffResultLogger.ITariffLogger _iTariffLogger;
        public SpecialDays(TariffResultLogger.ITariffLogger iTariffLogger)
        {
            _iTariffLogger = iTariffLogger;

        }
        //SET
        public async Task<bool> set(Meter meter, SpecDayEntries specDayEntries, Guid requestId)
        {
            try
            {
                //Build capture_definitions pointing to the Object Attributes 
                Capture_Definition CD_SpecialDaysTableEntries = new Capture_Definition()
                {
                    class_id = MeterObjectsInformation.COSEM_PASSIVE_SPEICAL_DAYS_TABLE_ENTRIES.class_id,
                    attributeOrMethod_index = MeterObjectsInformation.COSEM_PASSIVE_SPEICAL_DAYS_TABLE_ENTRIES.attribute_id,
                    logical_name = MeterObjectsInformation.COSEM_PASSIVE_SPEICAL_DAYS_TABLE_ENTRIES.instance_id
                };

                // Encoding happens inside the try, so entries that cannot be encoded end in the
                // catch and return false.
                TLV tlvSpecialDaysTableEntries = SpecDayEntriesManipulations.toTLV(specDayEntries);

                //Pass capture_definitions to SingleGetSetAction for SET
                Reading reading = await BasicServices.SingleGetSetAction(meter, new Reading
                {
                    capture_Definition = CD_SpecialDaysTableEntries,
                    ValueTLV = tlvSpecialDaysTableEntries
                },
                    BasicServices.GetSetAction.Set, 10);

                // This labels the latest quality entry of this Set. The list must hold at least
                // one entry, or the index throws and the catch returns false.
                reading.LatestReadingQualities[reading.LatestReadingQualities.Count - 1].AdditionalComment = "Setting Special Days ";

                bool res = ResultChecker.SingleCheckSuccess(reading);

                if (!res)
                {
                    // A rejected Set is logged with its full quality list. An exception logs only
                    // its message, in the catch below.
                    _iTariffLogger.log(reading.LatestReadingQualities, " Special Day(s) Setting Failed");
                }

                return res;

            }
            catch (Exception e)
            {
                _iTariffLogger.log(false, $" Special Day(s) Setting Failed {" " + e.Message}");

                return false;
            }
        }

        //GET 0
        public static SpecDayEntriesOutput fillByReading(Reading reading)
        {
            try
            {

                SpecDayEntriesOutput specDayEntries_Output = new SpecDayEntriesOutput();
                // When the meter returned no value (ValueTLV or its val is null), only the
                // qualities are filled; otherwise only the entries are filled, never both.
                if (reading.ValueTLV != null && reading.ValueTLV.val != null)
                {
                    specDayEntries_Output.specDayEntries = SpecDayEntriesManipulations.fillByTlv(reading.ValueTLV);
                }
                else
                {
                    specDayEntries_Output.readingQualities = reading.LatestReadingQualities;
                }
                return specDayEntries_Output;

            }
            catch (Exception)
            {
                // Rethrows unchanged, so decode errors reach the caller.
                throw;
            }
        }

        public static Reading getReading(MeterTariffOutput.ActiveOrPassive activeOrPassive)
        {
            Capture_Definition capture_definition = new Capture_Definition();
            // Any enum value other than the two cases leaves the blank Capture_Definition created
            // above, giving a Reading with no target object.
            switch (activeOrPassive)
            {
                case MeterTariffOutput.ActiveOrPassive.Active:
                    capture_definition = new Capture_Definition()
                    {
                        class_id = MeterObjectsInformation.COSEM_ACTIVE_SPEICAL_DAYS_TABLE_ENTRIES.class_id,
                        attributeOrMethod_index = MeterObjectsInformation.COSEM_ACTIVE_SPEICAL_DAYS_TABLE_ENTRIES.attribute_id,
                        logical_name = MeterObjectsInformation.COSEM_ACTIVE_SPEICAL_DAYS_TABLE_ENTRIES.instance_id
                    };
                    break;
                case MeterTariffOutput.ActiveOrPassive.Passive:
                    capture_definition = new Capture_Definition()
                    {
                        class_id = MeterObjectsInformation.COSEM_PASSIVE_SPEICAL_DAYS_TABLE_ENTRIES.class_id,
                        attributeOrMethod_index = MeterObjectsInformation.COSEM_PASSIVE_SPEICAL_DAYS_TABLE_ENTRIES.attribute_id,
                        logical_name = MeterObjectsInformation.COSEM_PASSIVE_SPEICAL_DAYS_TABLE_ENTRIES.instance_id
                    };
                    break;
            }

            // The returned Reading has only its target set and no value, which is the shape of a
            // GET whose answer fillByReading can decode.
            return new Reading() { capture_Definition = capture_definition };
        }


    }
}
