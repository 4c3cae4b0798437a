/*
 * Drives the last part of a tariff change on a meter. Start invokes the method that activates the
 * passive calendar, and SetActivationTime writes the time at which activation should occur. Each
 * call builds a Capture_Definition from MeterObjectsInformation, sends one request through
 * BasicServices.SingleGetSetAction, labels the newest reading quality and checks the result with
 * ResultChecker. Neither method throws: both log through the shared ITariffLogger and return false
 * on any failure.
 */
using System;
using DALRETEC.Atomic.Core.Services;
using System.Threading.Tasks;
using Contracts;
using DALRETEC.Atomic.Core;
using DALRETEC.Atomic.Tariff.TariffResultLogger;
namespace DALRETEC.Atomic.Tariff.Phases.CalendarPhases
{
    public class ActivateCalendarPhase
    {
        /// <summary>
        /// Shared by both methods; it receives either the quality list or a failure message.
        /// </summary>
        ITariffLogger _iTariffLogger;

        public ActivateCalendarPhase(ITariffLogger iTariffLogger)
        {
            _iTariffLogger = iTariffLogger;
        }

        public async Task<bool> Start(Meter meter, Guid requestId)
        {
            try
            {
                Capture_Definition CD_SeasonProfile = new Capture_Definition
                {
                    class_id = MeterObjectsInformation.COSEM_ACTIVATE_PASSIVE_CALENDAR.class_id,
                    attributeOrMethod_index = MeterObjectsInformation.COSEM_ACTIVATE_PASSIVE_CALENDAR.attribute_id,
                    logical_name = MeterObjectsInformation.COSEM_ACTIVATE_PASSIVE_CALENDAR.instance_id,
                };
                // The method is invoked with a one-byte integer argument of 0.
                TLV tlv = new TLV(Data_Formats.Data.integer, 1, 0);
                // The request uses Action, not Set, so it calls a method on the object instead of
                // writing an attribute.
                var readingReuslt = await BasicServices.SingleGetSetAction(meter, new Reading
                {
                    capture_Definition = CD_SeasonProfile,
                    ValueTLV = tlv
                }, BasicServices.GetSetAction.Action);
                // Only the newest quality entry is labelled, so the log shows which step produced
                // it. An empty list throws here, ending in the catch and returning false.
                readingReuslt.LatestReadingQualities[readingReuslt.LatestReadingQualities.Count - 1].AdditionalComment = "Activating Calendar ";
                bool res = DALRETEC.Atomic.Common.ResultChecker.SingleCheckSuccess(readingReuslt);
                if (!res)
                {
                    // On a rejected action, the full quality list is logged before false is
                    // returned.
                    _iTariffLogger.log(readingReuslt.LatestReadingQualities, " Activating Calendar Failed ");
                }
                return res;
            }
            catch (Exception ex)
            {
                // Exceptions are not rethrown; the caller sees only false, and the message text
                // goes to the log.
                _iTariffLogger.log(false, " Activating Calendar Failed " + ex.Message);
                return false;
            }
        }
        public async Task<bool> SetActivationTime(Meter meter, Guid requestId,string activationTime)
        {
            try
            {
                // Addresses the activation-time attribute, a different object entry from the one
                // Start invokes.
                Capture_Definition CD_ActivationTime = new Capture_Definition
                {
                    class_id = MeterObjectsInformation.COSEM_ACTIVATE_PASSIVE_CALENDAR_TIME.class_id,
                    attributeOrMethod_index = MeterObjectsInformation.COSEM_ACTIVATE_PASSIVE_CALENDAR_TIME.attribute_id,
                    logical_name = MeterObjectsInformation.COSEM_ACTIVATE_PASSIVE_CALENDAR_TIME.instance_id,
                };
                TLV.ReadingType_HE_MDM readingType= meter.calendar == CalendarType.CALENDAR ? TLV.ReadingType_HE_MDM.GregorianDateTime: TLV.ReadingType_HE_MDM.GregorianDateTime;
                TLV tlv = new TLV(Data_Formats.Data.octet_string, (uint)DateTime.Now.ToString().Length,activationTime, readingType);
                // activationTime is sent as given, without being parsed or checked here.
                var readingReuslt = await BasicServices.SingleGetSetAction(meter, new Reading
                {
                    capture_Definition = CD_ActivationTime,
                    ValueTLV = tlv
                }, BasicServices.GetSetAction.Set);
                // The same labelling applies here; an empty quality list likewise ends in the
                // catch.
                readingReuslt.LatestReadingQualities[readingReuslt.LatestReadingQualities.Count - 1].AdditionalComment = "Setting Activation Time Calendar ";
                bool res = DALRETEC.Atomic.Common.ResultChecker.SingleCheckSuccess(readingReuslt);
                if (!res)
                {
                    // A rejected write logs the whole quality list so the meter's reason is kept.
                    _iTariffLogger.log(readingReuslt.LatestReadingQualities, " Setting Activation Time Calendar ");
                }
                return res;
            }
            catch (Exception ex)
            {
                // Any exception is logged with its message and reported as false.
                _iTariffLogger.log(false, " Calendar Activation Time Failed To Set " + ex.Message);
                return false;
            }
        }
    }
}
