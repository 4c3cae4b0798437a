/*
 * Writes a list of activation times into the execution-time attribute of the disconnect control
 * scheduler on the meter. Each input string is parsed into a date and time pair that may hold
 * wildcards, and the pairs are gathered into an ExecutionTime model that is serialized to TLV and
 * sent in one Set request. The result is marked for the report, checked with ResultChecker, logged
 * and returned. Any exception is logged with its message and gives false.
 */
namespace DALRETEC.Atomic.ConnectDisconnect.ConDisconBusiness
{
    using Contracts;
    using DALRETEC.Atomic.Common;
    using DALRETEC.Atomic.Core;
    using DALRETEC.Atomic.Core.Services;
    using DALRETEC.Atomic.Core.Model.BlueBookModels.SingleActionSchedule;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    /// <summary>
    /// Setting Executed times for the single action scheduler
    /// </summary>
    internal class ExecutionTime
    {
        public Hes.Models.ConnectDisconnect.IConnectDisconnectLogger ConnectDisconnectLogger { get; set; }

        public ExecutionTime(Hes.Models.ConnectDisconnect.IConnectDisconnectLogger ConnectDisconnectLogger)
        {
            this.ConnectDisconnectLogger = ConnectDisconnectLogger;
        }

        /// <summary>
        /// settings the execection time for the single action scheduler
        /// </summary>
        /// <param name="meter"></param>
        /// <param name="activationDateTime"></param>
        /// <returns></returns>
        internal async Task<bool> set(Meter meter, List<string> activationDateTime)
        {
            try
            {
                Capture_Definition CaptureExecutionTime = new Capture_Definition
                {
                    class_id = MeterObjectsInformation.DISCONNECT_CONTROL_SCHEDULER_EXECUTION_TIME.class_id,
                    attributeOrMethod_index = MeterObjectsInformation.DISCONNECT_CONTROL_SCHEDULER_EXECUTION_TIME.attribute_id,
                    logical_name = MeterObjectsInformation.DISCONNECT_CONTROL_SCHEDULER_EXECUTION_TIME.instance_id
                };
                // Fully qualified because this class has the same name, ExecutionTime, as the
                // model type it fills.
                global::DALRETEC.Atomic.Core.Model.BlueBookModels.SingleActionSchedule.ExecutionTime executionTimes = new global::DALRETEC.Atomic.Core.Model.BlueBookModels.SingleActionSchedule.ExecutionTime();
                // Entries keep the order of activationDateTime. An empty list still sends a Set,
                // carrying no execution times.
                foreach (string datetime in activationDateTime)
                {
                    // The same string feeds both the date and the time parser, so each entry must
                    // hold both parts. If either parse throws, nothing is sent and the catch
                    // returns false.
                    HE_Date date = HE_Date.ParseWildCarded(datetime);
                    HE_Time time = HE_Time.ParseWildCarded(datetime);
                    executionTimes.executionTimeDates.Add(new ExecutionTimeDate() { date = date, time = time });
                }
                // The last quality entry of the reply is then marked "Setting Execution Time" for
                // the report remarks. An empty quality list would throw into the catch.
                Reading reading = await BasicServices.SingleGetSetAction(meter,new Reading() { capture_Definition = CaptureExecutionTime, ValueTLV = executionTimes.toTLV() }, BasicServices.GetSetAction.Set);
                // standardizing the format that will be printed on the Remarks colomn at the scv
                reading.LatestReadingQualities[reading.LatestReadingQualities.Count() - 1].AdditionalComment = "Setting Execution Time ";
                // The qualities are logged whether or not the Set succeeded, unlike
                // ConDisconWeeks, which logs only on failure.
                bool res = ResultChecker.SingleCheckSuccess(reading);
                ConnectDisconnectLogger.log(reading.LatestReadingQualities, "Connect/Disconnect setting Executed Time");
                return res;
            }
            catch (Exception ex)
            {
                ConnectDisconnectLogger.log(false, ex.Message);
                return false;
            }
        }
    }
}
