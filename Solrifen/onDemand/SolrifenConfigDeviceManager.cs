/*
 * Writes a configuration string to one meter with a single Set request and records the outcome
 * through a result logger. deviceConfig first builds the logger, chosen by the request's sync or
 * async mode. It then sends configStr as the value of the SHADOW_UPDATE_CLOUD capture definition
 * and logs the reading qualities that come back.
 */
using Contracts;
using Hes.Models.ConfigDevices;
using Hes.Models.ConfigDevices.ResultLogger;
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Core.Services;
using System;
using System.Threading.Tasks;


namespace Solrifen.onDemand
{
    public class SolrifenConfigDeviceManager : IConfigDeviceManager
    {
        ConfigDeviceInput configDeviceInput;
        Meter meter;
        public SolrifenConfigDeviceManager(ConfigDeviceInput configDeviceInput, Meter meter)
        {
            this.configDeviceInput = configDeviceInput;
            this.meter = meter;
        }
        public override async Task deviceConfig()
        {
            // Any exception is caught and logged as a failed result when the logger exists, so
            // the other meters of the request keep their results.
            try
            {
                // The logger is built before the write so the catch block can report a failed
                // write; if this call throws, the field keeps whatever logger it held before.
                this.ConfigDeviceLogger = createConfigDeviceLogger();

                Capture_Definition CaptureExecutionTime = new Capture_Definition();
                CaptureExecutionTime.logical_name = "SHADOW_UPDATE_CLOUD";

                String satus = configDeviceInput.configStr;
                // configStr is passed on unchanged as the written value, whatever its content.
                Reading reading = await BasicServices.SingleGetSetAction(meter, new Reading { capture_Definition = CaptureExecutionTime, Value = satus }, BasicServices.GetSetAction.Set);

                bool res = ResultChecker.SingleCheckSuccess(reading);

                this.ConfigDeviceLogger.log(reading.LatestReadingQualities, "Config");
            }
            catch (Exception ex)
            {
                this.ConfigDeviceLogger?.log(false, "Config Operation Failed: " + ex.Message);
            }
        }

        public override IConfigDeviceLogger createConfigDeviceLogger()
        {
            IConfigDeviceLogger configDeviceLogger;
            // Only the Async mode picks the async logger; any other mode value, not just Sync,
            // falls to the sync branch.
            if (configDeviceInput.syncAsync == ServiceEnums.MdmRequestSyncAsyncType.Async)
            {
                configDeviceLogger = new AsyncConfigLogger(meter, configDeviceInput.guidInput);
            }
            else
            {
                configDeviceLogger = new SyncConfigLogger(this.ConfigDeviceResultDetail);
            }
            return configDeviceLogger;
        }

    }
}
