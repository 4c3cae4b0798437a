/*
 * Carries out a connect or disconnect for one DLMS meter, either immediately through a
 * connect/disconnect action or by programming the meter to do it later. MeterConnectDisconnect
 * first builds the result logger, which both paths use, then branches on the activation info's
 * immediately flag. The scheduled path writes the scripts to run and then the activation times,
 * and it stops if the scripts are not written.
 */
using Contracts;
using Hes.Models.ConnectDisconnect;
using Hes.Models.ConnectDisconnect.ResultLogger;
using System;
using System.Threading.Tasks;
using DALRETEC.Atomic.ConnectDisconnect.ConDisconBusiness;

namespace DALRETEC.Atomic.ConnectDisconnect.ConDisconManager
{
    public class DlmsConnectDisconnectManager : IMeterConnectDisconnectManager
    {
        public ConnectDisconnectInput connectDisconnectInput { get; set; }
        public MeterActivationInfo meterActivationInfo { get; set; }
        public DlmsConnectDisconnectManager(ConnectDisconnectInput connectDisconnectInput , MeterActivationInfo meterActivationInfo)
        {
            this.connectDisconnectInput = connectDisconnectInput;
            this.meterActivationInfo = meterActivationInfo;
        }

        public override async Task MeterConnectDisconnect()
        {
            try
            {
                ConnectDisconnectLogger = createConnectDisconnectLogger();
                // Only an exact true takes the immediate path; any other value is handled as a
                // scheduled request.
                if (meterActivationInfo.immediately == true)
                    await MeterConnectDisconnectByAction();
                else
                    await MeterConnectDisconnectBySchedule();
            }
            catch (Exception ex) { }
        }

        public async Task MeterConnectDisconnectBySchedule()
        {
            try
            {
                var execScripts = new ExecutedScripts(ConnectDisconnectLogger);
                // The execution time is written only after the scripts succeed, so activation
                // times are not sent for scripts that failed to set.
                if (!await execScripts.set(meterActivationInfo.meter, connectDisconnectInput.connectOrDisconnect))
                    return;
                var executionTime = new ExecutionTime(ConnectDisconnectLogger);
                await executionTime.set(meterActivationInfo.meter, meterActivationInfo.activationTimes);
            }
            catch (Exception ex) { }
        }


        public async Task MeterConnectDisconnectByAction()
        {

            try
            {
                var ConnectDisconnectAction = new ConnectDisconnectAction(ConnectDisconnectLogger);
                await ConnectDisconnectAction.run(meterActivationInfo.meter, connectDisconnectInput.connectOrDisconnect);
            }
            catch (Exception ex) { }
        }

        public virtual IConnectDisconnectLogger createConnectDisconnectLogger()
        {
            // Async requests log against the meter and the request GUID. Any other sync type
            // writes into connectDisconnectResultDetail, which the service fills in per meter for
            // sync calls.
            return connectDisconnectInput.syncAsync == ServiceEnums.MdmRequestSyncAsyncType.Async ?
                (IConnectDisconnectLogger)new AsyncConnectDisconnectLogger(meterActivationInfo.meter, connectDisconnectInput.guidImageTransferInput) : new SyncConnectDisconnectLogger(connectDisconnectResultDetail);
        }
    }
}
