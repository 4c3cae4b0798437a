/*
 * Handles the activity calendar's season profile. set encodes the seasons with
 * SeasonProfileManipulations, writes them to the passive season profile in one request, and
 * returns whether the meter accepted it. Failures are logged, not thrown. getReading prepares an
 * unsent Reading for the active or passive profile. fillByReading decodes a returned Reading into
 * a SeasonProfileOutput, or carries the reading qualities when no value came back.
 */
using System;
using System.Threading.Tasks;
using Contracts;
using DALRETEC.Atomic.Core;
using DALRETEC.Atomic.Core.Services;
using DALRETEC.Atomic.Tariff.TariffResultLogger;
using DALRETEC.Atomic.Tariff.Models;
namespace DALRETEC.Atomic.Tariff.Phases.CalendarPhases.SubPhases
{
    public class SeasonProfilePhase
    {
        /// <summary>
        /// Used only by set; the static read helpers do not log.
        /// </summary>
        ITariffLogger _iTariffLogger;
        public SeasonProfilePhase(ITariffLogger _iTariffLogger)
        {
            this._iTariffLogger = _iTariffLogger;
        }
        public async Task<bool> set(Meter meter, SeasonProfile seasonProfile, Guid requestId)
        {
            try
            {
                Capture_Definition CD_SeasonProfile = new Capture_Definition
                {
                    class_id = MeterObjectsInformation.COSEM_SEASON_PROFILE_PASSIVE.class_id,
                    attributeOrMethod_index = MeterObjectsInformation.COSEM_SEASON_PROFILE_PASSIVE.attribute_id,
                    logical_name = MeterObjectsInformation.COSEM_SEASON_PROFILE_PASSIVE.instance_id,
                };
                // Each season becomes a structure of ASCII profile name, start time and ASCII week
                // name inside one array.
                TLV seasonProfileTLV = SeasonProfileManipulations.toTLV(seasonProfile);
                // One Set replaces the passive season profile as a whole.
                var readingResult = await BasicServices.SingleGetSetAction(meter, new Reading
                {
                    capture_Definition = CD_SeasonProfile,
                    ValueTLV = seasonProfileTLV
                }, BasicServices.GetSetAction.Set);
                // Only the newest quality entry is labelled; an empty list throws and the catch
                // returns false.
                readingResult.LatestReadingQualities[readingResult.LatestReadingQualities.Count - 1].AdditionalComment = "Setting Season Profile ";
                bool res = DALRETEC.Atomic.Common.ResultChecker.SingleCheckSuccess(readingResult);
                if (!res)
                {
                    // A rejected write logs the full quality list with a fixed message.
                    _iTariffLogger.log(readingResult.LatestReadingQualities, "Seasons Failed To Set");
                }
                return res;
            }
            catch(Exception )
            {
                // Encoding errors, such as a null season name, are caught here and reported as
                // false.
                _iTariffLogger.log(false, "Seasons Failed To Set");
                return false;
            }
        }
        public static SeasonProfileOutput fillByReading(Reading reading)
        {
            try
            {
                SeasonProfileOutput output = new SeasonProfileOutput();
                // With no value, the qualities are returned so the caller can see why.
                if (reading.ValueTLV != null && reading.ValueTLV.val != null)
                {
                    // Season names come back as hex strings and are converted to ASCII during
                    // decoding.
                    output.seasonProfile = SeasonProfileManipulations.fillByTlv(reading.ValueTLV);
                }
                else
                {
                    output.readingQualities = reading.LatestReadingQualities;
                }
                return output;
            }
            catch (Exception)
            {
                // Decoding failures arrive already wrapped by SeasonManipulations and pass through
                // unchanged.
                throw;
            }
        }
        public static Reading getReading(MeterTariffOutput.ActiveOrPassive activeOrPassive)
        {
            // The empty Capture_Definition stays if activeOrPassive is neither Active nor Passive.
            Capture_Definition CD_SeasonProfile = new Capture_Definition();
            if (activeOrPassive == MeterTariffOutput.ActiveOrPassive.Active)
            {
                CD_SeasonProfile = new Capture_Definition
                {
                    class_id = MeterObjectsInformation.COSEM_SEASON_PROFILE_ACTIVE.class_id,
                    attributeOrMethod_index = MeterObjectsInformation.COSEM_SEASON_PROFILE_ACTIVE.attribute_id,
                    logical_name = MeterObjectsInformation.COSEM_SEASON_PROFILE_ACTIVE.instance_id
                };
            }
            if (activeOrPassive == MeterTariffOutput.ActiveOrPassive.Passive)
            {
                CD_SeasonProfile = new Capture_Definition
                {
                    class_id = MeterObjectsInformation.COSEM_SEASON_PROFILE_PASSIVE.class_id,
                    attributeOrMethod_index = MeterObjectsInformation.COSEM_SEASON_PROFILE_PASSIVE.attribute_id,
                    logical_name = MeterObjectsInformation.COSEM_SEASON_PROFILE_PASSIVE.instance_id
                };
            }
            // The Reading carries only the address; ValueTLV stays unset.
            return new Reading
            {
                capture_Definition = CD_SeasonProfile
            };
        }
    }
}
