/*
 * Writes the season profile of the connect/disconnect calendar to a meter with one Set on the
 * object named by SelriViaCOSEM_CONDISCON_SEASON. The profile goes through
 * SeasonProfileManipulations.toTLV, and the returned reading is labelled and checked with
 * ResultChecker. If the meter rejects it, the reading is logged with its quality list. Exceptions
 * are logged as "Seasons Failed To Set" and turned into false, so the calendar writer stops before
 * the week and day tables.
 */
using Contracts;
using DALRETEC.Atomic.Core;
using DALRETEC.Atomic.Tariff.Models;
using Hes.Models.ConnectDisconnect;
using System;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.ConnectDisconnect.ConDisconManager.TfcBySchedulePhases.ConDisconCalendarSubPhases
{
    public class ConDisconSeasons
    {
        public IConnectDisconnectLogger connectDisconnectLogger { get; set; }
        public Guid guid { get; set; }
        public ConDisconSeasons(IConnectDisconnectLogger connectDisconnectLogger , Guid guid)
        {
            this.connectDisconnectLogger = connectDisconnectLogger;
            this.guid = guid;
        }

        public async Task<bool> set(Meter meter , SeasonProfile seasonProfile)
        {
            try
            {
                Capture_Definition CD_SeasonProfile = new Capture_Definition()
                {
                    class_id = MeterObjectsInformation.SelriViaCOSEM_CONDISCON_SEASON.class_id,
                    attributeOrMethod_index = MeterObjectsInformation.SelriViaCOSEM_CONDISCON_SEASON.attribute_id,
                    logical_name = MeterObjectsInformation.SelriViaCOSEM_CONDISCON_SEASON.instance_id
                };
                // Season start dates were already parsed in the meter's calendar, Gregorian or
                // Jalali, when the input was cast.
                TLV seasonProfileTLV = SeasonProfileManipulations.toTLV(seasonProfile);
                Reading reading= await Atomic.Core.Services.BasicServices.SingleGetSetAction(meter, new Reading()
                {
                    capture_Definition = CD_SeasonProfile,
                    ValueTLV = seasonProfileTLV
                }, Atomic.Core.Services.BasicServices.GetSetAction.Set, 0, true);
                reading.LatestReadingQualities[reading.LatestReadingQualities.Count - 1].AdditionalComment = "Setting Season Profile ";
                var res = Atomic.Common.ResultChecker.SingleCheckSuccess(reading);
                if (!res)
                {
                    connectDisconnectLogger.log(reading.LatestReadingQualities, "Seasons Failed To Set");
                }
                // False here means the meter answered but reported failure; the qualities have
                // already been logged.
                return res;
            }
            catch (Exception ex)
            {
                connectDisconnectLogger.log(false, "Seasons Failed To Set");
                return false;
            }
        }
    }
}
