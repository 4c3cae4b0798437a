/*
 * Activates the connect/disconnect calendar on a meter by invoking a method on the object named by
 * SelriViaCOSEM_CONDISCON_ACTIVATE with a fixed unsigned argument. The reading returned by the
 * single get/set/action service is tagged and checked for success, and on failure its quality list
 * is logged. The boolean result lets a caller stop a sequence of steps.
 */
using Contracts;
using DALRETEC.Atomic.Core;
using Hes.Models.ConnectDisconnect;
using System;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.ConnectDisconnect.ConDisconManager.TfcBySchedulePhases.ConDisconCalendarSubPhases
{
    public class ConDisconCalendarActivate
    {
        IConnectDisconnectLogger connectDisconnectLogger;
        Guid guid;

        public ConDisconCalendarActivate(IConnectDisconnectLogger connectDisconnectLogger, Guid guid)
        {
            this.connectDisconnectLogger = connectDisconnectLogger;
            this.guid = guid;
        }

        public async Task<bool> Start(Meter meter)
        {
            try
            {
                Capture_Definition CD_SeasonProfile = new Capture_Definition()
                {
                    class_id = MeterObjectsInformation.SelriViaCOSEM_CONDISCON_ACTIVATE.class_id,
                    attributeOrMethod_index = MeterObjectsInformation.SelriViaCOSEM_CONDISCON_ACTIVATE.attribute_id,
                    logical_name = MeterObjectsInformation.SelriViaCOSEM_CONDISCON_ACTIVATE.instance_id
                };
                TLV tlv = new TLV(Data_Formats.Data.unsigned, 1, 0);
                // This is an Action rather than a Set, so the attribute_id from
                // MeterObjectsInformation is used here as the method index.
                Reading reading = await Atomic.Core.Services.BasicServices.SingleGetSetAction(meter, new Reading()
                {
                    capture_Definition = CD_SeasonProfile,
                    ValueTLV = tlv
                }, Atomic.Core.Services.BasicServices.GetSetAction.Action, 0, true);
                // Tags the newest quality entry. An empty quality list makes the index -1, and the
                // exception that follows is handled by the catch below as a failed activation.
                reading.LatestReadingQualities[reading.LatestReadingQualities.Count - 1].AdditionalComment = "Activating Calendar ";
                var res = Atomic.Common.ResultChecker.SingleCheckSuccess(reading);
                if (!res)
                {
                    connectDisconnectLogger.log(reading.LatestReadingQualities , "Activating Calendar Failed");
                }

                return res;
            }
            catch (Exception ex)
            {
                connectDisconnectLogger.log(false, "Activating Calendar Failed");
                return false;
            }
        }
    }
}
