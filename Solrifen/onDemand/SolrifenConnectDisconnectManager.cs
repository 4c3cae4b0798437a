/*
 * Connects or disconnects one meter by writing a single value with a Set request and records the
 * outcome through a result logger. MeterConnectDisconnect first builds the logger, chosen by the
 * request's sync or async mode. It then writes 1 or 0 to the capture definition named 000060030AFF
 * on the meter from meterActivationInfo and logs the reading qualities that come back.
 */
using Contracts;
using Hes.Models.ConnectDisconnect;
using Hes.Models.ConnectDisconnect.ResultLogger;
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Core.Services;
using System;
using System.Threading.Tasks;

namespace Solrifen.onDemand
{
    public class SolrifenConnectDisconnectManager : IMeterConnectDisconnectManager
    {
        /// <summary>
        /// These are public and settable, so the input or meter can be swapped between calls; each
        /// call reads their current values.
        /// </summary>
        public ConnectDisconnectInput connectDisconnectInput { get; set; }
        public MeterActivationInfo meterActivationInfo { get; set; }
        public SolrifenConnectDisconnectManager(ConnectDisconnectInput connectDisconnectInput, MeterActivationInfo meterActivationInfo)
        {
            this.connectDisconnectInput = connectDisconnectInput;
            this.meterActivationInfo = meterActivationInfo;
        }



        public override async Task MeterConnectDisconnect()
        {
            // Exceptions are caught and logged as a failed result when the logger exists, so the
            // other meters of the request keep their results.
            try
            {
                // The logger is built before the write so the catch can report a failed write; if
                // this call throws, the field keeps its earlier value.
                this.ConnectDisconnectLogger = createConnectDisconnectLogger();

                Capture_Definition CaptureExecutionTime = new Capture_Definition();
                CaptureExecutionTime.logical_name = "000060030AFF";

                // Only Connect maps to 1; every other value of connectOrDisconnect, Disconnect
                // included, writes 0.
                String satus = connectDisconnectInput.connectOrDisconnect == ConnectDisconnectInput.ConnectDisconnect.Connect ? "1" : "0";
                Reading reading = await BasicServices.SingleGetSetAction(meterActivationInfo.meter, new Reading { capture_Definition = CaptureExecutionTime, Value = satus }, BasicServices.GetSetAction.Set);

                bool res = ResultChecker.SingleCheckSuccess(reading);

                this.ConnectDisconnectLogger.log(reading.LatestReadingQualities, "Connect/Disconnect");
            }
            catch (Exception ex)
            {
                this.ConnectDisconnectLogger?.log(false, "Connect/Disconnect Operation Failed: " + ex.Message);
            }
        }

        /// <summary>
        /// This is virtual, so a subclass can change which logger is used; only the Async mode gets
        /// the async logger and any other mode gets the sync one.
        /// </summary>
        public virtual IConnectDisconnectLogger createConnectDisconnectLogger()
        {
            IConnectDisconnectLogger connectDisconnectLogger;
            if (connectDisconnectInput.syncAsync == ServiceEnums.MdmRequestSyncAsyncType.Async)
            {
                connectDisconnectLogger = new AsyncConnectDisconnectLogger(meterActivationInfo.meter, connectDisconnectInput.guidImageTransferInput);
            }
            else
            {
                connectDisconnectLogger = new SyncConnectDisconnectLogger(this.connectDisconnectResultDetail);
            }
            return connectDisconnectLogger;
        }

    }
}
