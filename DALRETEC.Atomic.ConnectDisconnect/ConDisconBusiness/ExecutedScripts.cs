/*
 * Writes the script that the meter's single action scheduler will run into its executed-script
 * attribute, picking a disconnect or reconnect script selector from the requested operation. The
 * set method builds the target object address and an ExecutedScript value, then sends one Set
 * request through BasicServices. It marks the last reading quality for the report, takes the
 * success result from ResultChecker, logs all qualities and returns that result. Any exception is
 * logged with a false flag and its message, and set returns false.
 */
namespace DALRETEC.Atomic.ConnectDisconnect.ConDisconBusiness
{
    using Contracts;
    using DALRETEC.Atomic.Common;
    using DALRETEC.Atomic.Core;
    using DALRETEC.Atomic.Core.Model.BlueBookModels.SingleActionSchedule;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using DALRETEC.Atomic.Core.Services;

    /// <summary>
    /// Setting Executed scripts for the single action scheduler
    /// </summary>
    internal class ExecutedScripts
    {
        /// <summary>
        /// Receives the per-request quality list after a completed Set, or a false flag with the
        /// exception message when anything throws.
        /// </summary>
        public Hes.Models.ConnectDisconnect.IConnectDisconnectLogger ConnectDisconnectLogger { get; set; }


        private const string DisconnectControlSchedulerLogicalName = "00000a006aff";
        private const int DisconnectScriptSelector = 3;
        private const int ReconnectScriptSelector = 4;




        public ExecutedScripts(Hes.Models.ConnectDisconnect.IConnectDisconnectLogger ConnectDisconnectLogger)
        {
            this.ConnectDisconnectLogger = ConnectDisconnectLogger;
        }

        /// <summary>
        /// settings the execection time for the single action scheduler
        /// </summary>
        /// <param name="meter"></param>
        /// <param name="connectOrDisconnect"></param>
        /// <returns></returns>
        internal async Task<bool> set(Meter meter, ConnectDisconnectInput.ConnectDisconnect connectOrDisconnect)
        {
            try
            {
                // Disconnect maps to selector 3 and Connect to selector 4. Any other value makes
                // the lookup in the ExecutedScript initializer throw, which ends in the catch and
                // returns false.
                Dictionary<ConnectDisconnectInput.ConnectDisconnect, int> scriptSelectors = new Dictionary<ConnectDisconnectInput.ConnectDisconnect, int>();
                scriptSelectors.Add(ConnectDisconnectInput.ConnectDisconnect.Disconnect, DisconnectScriptSelector);
                scriptSelectors.Add(ConnectDisconnectInput.ConnectDisconnect.Connect, ReconnectScriptSelector);
                Capture_Definition CaptureExecutedScript = new Capture_Definition
                {
                    class_id = MeterObjectsInformation.DISCONNECT_CONTROL_SCHEDULER_EXECUTED_SCRIPT.class_id,
                    attributeOrMethod_index = MeterObjectsInformation.DISCONNECT_CONTROL_SCHEDULER_EXECUTED_SCRIPT.attribute_id,
                    logical_name = MeterObjectsInformation.DISCONNECT_CONTROL_SCHEDULER_EXECUTED_SCRIPT.instance_id
                };

                // The script logical name is always the same constant, so only the selector
                // differs between a disconnect and a reconnect request.
                ExecutedScript executedScript = new ExecutedScript()
                {
                    script_logical_name = DisconnectControlSchedulerLogicalName,
                    script_selector = Convert.ToUInt16(scriptSelectors[connectOrDisconnect])
                };
                // After the Set, only the last quality entry gets the "Setting Executed Script"
                // remark. An empty quality list would make that index -1 and throw into the catch.
                Reading reading = await BasicServices.SingleGetSetAction(meter,new Reading() { capture_Definition = CaptureExecutedScript, ValueTLV = executedScript.toTLV() }, BasicServices.GetSetAction.Set);
                // standardizing the format that will be printed on the Remarks colomn at the scv
                reading.LatestReadingQualities[reading.LatestReadingQualities.Count() - 1].AdditionalComment = "Setting Executed Script ";
                // Success is decided before logging, so the returned value and the logged
                // qualities describe the same reading.
                bool res = ResultChecker.SingleCheckSuccess(reading);
                ConnectDisconnectLogger.log(reading.LatestReadingQualities, "Connect/Disconnect setting Executed Scripts");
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
