/*
 * Final state of a run; its process step does no work.
 */
using Solnevik.Models;
using System.Threading.Tasks;
using Hes.Models;
using Contracts;

namespace Solnevik.Core.OnDemandStates
{
    public class EndState : SolnevikState
    {
        public override async Task doTheProcess()
        {

        }
        public override string STATE_TAG => "EndState";
    }
}
