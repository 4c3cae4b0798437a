/*
 * Initial state of the on-demand machine: it does no work, stores the machine and its async flag,
 * then always hands over to FindOrMakeMeterState.
 */
using Solnevik.Models;
using System.Threading.Tasks;
using Hes.Models;
using Contracts;

namespace Solnevik.Core.OnDemandStates
{
    public class SolnevikState0 : SolnevikState
    {
        public override async Task doTheProcess()
        {

        }
        public override string STATE_TAG => "SolnevikState0";
        public override BaseState createNextState(string nextStateStr)
        {
            // nextStateStr is ignored, so every transition from here goes to FindOrMakeMeterState.
            return new FindOrMakeMeterState();
        }
        /// <summary>
        /// s must be non-null, because RequestType is read from it at once.
        /// </summary>
        public void intializeS0(SolnevikStateMachine s)
        {
            this.solnevikStateMachine = s;
            // Only the two async request types make this run async; all others run synchronously.
            asyncFlag = solnevikStateMachine.RequestType == ServiceEnums.RequestTypeEnum.InternalAsync || solnevikStateMachine.RequestType == ServiceEnums.RequestTypeEnum.ExternalAsync;
        }
    }
}
