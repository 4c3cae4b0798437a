/*
 * Writes a week profile table to the meter's connect/disconnect week object. set converts the
 * WeekProfileTable to TLV through a WeekProfileTableManipulations created for the same meter,
 * sends one Set request and marks the last quality entry for the report. It returns the
 * ResultChecker verdict. Quality details are logged only when the Set fails, and an exception is
 * logged as a failure with a fixed message before returning false.
 */
namespace DALRETEC.Atomic.ConnectDisconnect.ConDisconManager.TfcBySchedulePhases.ConDisconCalendarSubPhases
{
    using Contracts;
    using DALRETEC.Atomic.Common;
    using DALRETEC.Atomic.Core;
    using DALRETEC.Atomic.Core.Services;
    using DALRETEC.Atomic.Tariff.Models;
    using Hes.Models.ConnectDisconnect;
    using System;
    using System.Linq;
    using System.Threading.Tasks;

    /// <summary>
    /// Handle the setting and the reading of the week profile
    /// </summary>
    public class ConDisconWeeks
    {
        public IConnectDisconnectLogger connectDisconnectLogger { get; set; }
        public Guid guid { get; set; }

        /// <summary>
        /// constructor
        /// </summary>
        public ConDisconWeeks(IConnectDisconnectLogger connectDisconnectLogger, Guid guid)
        {
            this.connectDisconnectLogger = connectDisconnectLogger;
            this.guid = guid;
        }

        /// <summary>
        /// setting the weeks to the meter
        /// </summary>
        /// <param name="weekProfileTable"></param>
        /// <returns></returns>
        public async Task<bool> set(Meter meter, WeekProfileTable weekProfileTable)
        {
            try
            {
                Capture_Definition CD_WeekProfileTable = new Capture_Definition
                {
                    class_id = MeterObjectsInformation.SelriViaCOSEM_CONDISCON_WEEK.class_id,
                    attributeOrMethod_index = MeterObjectsInformation.SelriViaCOSEM_CONDISCON_WEEK.attribute_id,
                    logical_name = MeterObjectsInformation.SelriViaCOSEM_CONDISCON_WEEK.instance_id
                };
                // A serialization exception here skips the Set entirely and lands in the catch.
                TLV WeekProfileTableTLV = new WeekProfileTableManipulations(meter).toTLV(weekProfileTable);
                Reading reading = await BasicServices.SingleGetSetAction(meter, new Reading() { capture_Definition = CD_WeekProfileTable, ValueTLV = WeekProfileTableTLV }, BasicServices.GetSetAction.Set);

                // standardizing the format that will be printed on the Remarks colomn at the scv 
                reading.LatestReadingQualities[reading.LatestReadingQualities.Count() - 1].AdditionalComment = "Setting Week Profile Table ";
                bool res = ResultChecker.SingleCheckSuccess(reading);
                // A successful Set writes nothing to the logger, so only failures from this step
                // appear in the report.
                if (!res)
                {
                    connectDisconnectLogger.log(reading.LatestReadingQualities, "Weeks Failed To Set");
                }
                return res;
            }
            catch (Exception)
            {
                // The exception message is dropped here, so this log entry reads the same as a
                // rejected Set.
                connectDisconnectLogger.log(false, "Weeks Failed To Set");
                return false;
            }
        }

    }
}
