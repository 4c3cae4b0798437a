/*
 * Ends a reading batch with the meter-disconnected-from-beginning error. In async mode the batch
 * is handed back to the master through RegisterAgainToMaster with that error as the reason;
 * otherwise every reading is marked with the error and the error report state follows.
 */
using Contracts;
using DALRETEC.Atomic.Core.StateMachine;
using DALRETEC.Atomic.Core.StateMachine.ChildrenHeMeterReadingState;
using Hes.Models;
using Solnevik.Core;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.Core.StateMachine
{
    public class FindOrMakeMeterFailureState : DlmsState
    {
        public override string STATE_TAG => nameof(FindOrMakeMeterFailureState);

        public FindOrMakeMeterFailureState(DlmsStateMachine hemeterReadings) : base(hemeterReadings)
        {
        }

        protected async override Task stateProcessAsync()
        {
            // The early return leaves the readings unmarked; the error travels only as
            // reasonOfReturningToMaster with the DlmsCosemCore code.
            if (asyncFlag)
            {
                nextState = new RegisterAgainToMaster(hemeterReadings, null)
                {
                    reasonOfReturningToMaster = new ReadingQuality(Errors.METER_IS_DISCONNECTED_FROM_BEGINNIG, SystemIdentifierCode.DlmsCosemCore)
                };
              
                return;
            }
            // This path records the error with the UI system code, and the report state gets a
            // null meter since this state holds none.
            readingsError(hemeterReadings.ameterReadings.Readings, new ReadingQuality(Errors.METER_IS_DISCONNECTED_FROM_BEGINNIG, SystemIdentifierCode.UI));
            nextState = new AllErrorServiceReportState(hemeterReadings, null);
        }
    }
    
}
