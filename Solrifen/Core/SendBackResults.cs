using System.Threading.Tasks;
using Hes.Models;

namespace Solrifen.Core
{
    /// <summary>
    /// Hands the finished machine and its errors to the request manager; the async send engine
    /// delivers them to the master. Last state: no successor.
    /// </summary>
    public class SendBackResults : SolrifenState
    {
        public override async Task doTheProcess()
        {
            lock (ClientsRequestManager.Instance.lockHeadEndBasicClientsManager)
            {
                ClientsRequestManager.Instance.readyBaseStateMachines.Add(solrifenStateMachine);
            }
            lock (ClientsRequestManager.Instance.lockreadyErrors)
            {
                ClientsRequestManager.Instance.readyErrors.AddRange(readyErrors);
            }
        }
        public override string STATE_TAG => nameof(SendBackResults);
    }
}
