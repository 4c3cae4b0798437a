/*
 * Handles a meter that is not connected when the request starts. Asynchronous runs go to
 * RegisterAgainToMaster so the request is handed back for another attempt. Synchronous runs fail
 * every reading with the disconnected error in AllErrorsState. Its process step does no work.
 */
using Contracts;
using Hes.Models;
using Solnevik.Models;
using System.Threading.Tasks;

namespace Solnevik.Core.OnDemandStates
{
    public class FindOrMakeMeterFailureState:SolnevikState
    {
        public override string STATE_TAG => "FindOrMakeMeterFailureState";
        
        public override BaseState createNextState(string nextState)
        {
            if (asyncFlag)
            {
                return new RegisterAgainToMaster() { reasonOfReturningToMaster = new ReadingQuality(Contracts.Errors.METER_IS_DISCONNECTED_FROM_BEGINNIG, SystemIdentifierCode.OperationIdentifierOut) };
            }
            else
            {
                return new AllErrorsState(new ReadingQuality(Contracts.Errors.METER_IS_DISCONNECTED_FROM_BEGINNIG, Contracts.SystemIdentifierCode.MeterConnectionIn));
            }
        }

        public override async Task doTheProcess()
        {
        }
    }
}
