/*
 * Writes the day profile table of the connect/disconnect calendar to a meter with a single Set on
 * the object named by SelriViaCOSEM_CONDISCON_DAY. The table is serialized through
 * DayProfileTableManipulations.toTLV. The reading that comes back is tagged, checked by
 * ResultChecker, and logged with its quality list when the meter rejects it. Any exception, from
 * serialization or from communication, is logged as "Days Failed To Set" and reported as false
 * instead of being thrown.
 */
using Contracts;
using DALRETEC.Atomic.Core;
using DALRETEC.Atomic.Tariff.Models;
using Hes.Models.ConnectDisconnect;
using System;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.ConnectDisconnect.ConDisconManager.TfcBySchedulePhases.ConDisconCalendarSubPhases
{
    public class ConDisconDayProfileTable
    {
        public IConnectDisconnectLogger connectDisconnectLogger { get; set; }
        public Guid guid { get; set; }
        public ConDisconDayProfileTable(IConnectDisconnectLogger connectDisconnectLogger, Guid guid)
        {
            this.connectDisconnectLogger = connectDisconnectLogger;
            this.guid = guid;
        }

        public async Task<bool> set(Meter meter, DayProfileTable dayProfileTable)
        {
            try
            {
                Capture_Definition CD_DayProfileTable = new Capture_Definition()
                {
                    class_id = MeterObjectsInformation.SelriViaCOSEM_CONDISCON_DAY.class_id,
                    attributeOrMethod_index = MeterObjectsInformation.SelriViaCOSEM_CONDISCON_DAY.attribute_id,
                    logical_name = MeterObjectsInformation.SelriViaCOSEM_CONDISCON_DAY.instance_id
                };
                // Each day's schedule entries carry the script selectors chosen when the input was
                // cast, so those must already be assigned before serialization.
                TLV dayProfileTableTLV = DayProfileTableManipulations.toTLV(dayProfileTable);
                Reading reading =  await Atomic.Core.Services.BasicServices.SingleGetSetAction(meter, new Reading()
                {
                    capture_Definition = CD_DayProfileTable,
                    ValueTLV = dayProfileTableTLV
                }, Atomic.Core.Services.BasicServices.GetSetAction.Set, 0, true);
                // Labels the newest quality entry so the logged qualities show which step they
                // belong to.
                reading.LatestReadingQualities[reading.LatestReadingQualities.Count - 1].AdditionalComment = "Setting Day Profile Table ";
                var res = Atomic.Common.ResultChecker.SingleCheckSuccess(reading); 
                if (!res)
                {
                    connectDisconnectLogger.log(reading.LatestReadingQualities, "Days Failed To Set");
                }
                return res;
            }
            catch (Exception ex)
            {
                connectDisconnectLogger.log(false, "Days Failed To Set");
                return false;
            }
        }
    }
}
