/*
 * Used on the asynchronous path. It queues the finished machine and its collected errors on the
 * shared ClientsRequestManager, each list under its own lock. It then ends the run, releasing the
 * meter lock if one is held.
 */
using System.Collections.Generic;
using Solnevik.Models;
using System.Threading.Tasks;
using Hes.Models;
using Contracts;

namespace Solnevik.Core.OnDemandStates
{
    public class SendBackResults:SolnevikState
    {
        public SendBackResults()
        {
            ExceptionInState = new Logger.LogToFileSolnevikState(this);
        }
        public async override Task doTheProcess()
        {
            lock (ClientsRequestManager.Instance.lockHeadEndBasicClientsManager)
            {
                ClientsRequestManager.Instance.readyBaseStateMachines.Add(solnevikStateMachine);
            }
            lock (ClientsRequestManager.Instance.lockreadyErrors)
            {
                // readyErrors is the list handed on by the previous state's gatherErrors.
                ClientsRequestManager.Instance.readyErrors.AddRange(readyErrors);
            }
        }
        public override string STATE_TAG => "SendBackResults";

        public override BaseState createNextState(string nextState)
        {
            return createUnLockedOrOrdinaryState(new EndState());
        }
    }
}
