/*
 * The last state of the unknown-protocol chain, reached from SendBackResults or from
 * UnknownAllErrorsState; its work step does nothing.
 */
using Hes.Models;
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Core.UnknownStateMachine;
using System;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.Core.UnknownStateMachine.States
{
    public class EndState : UnknownState
    {
        public async override Task doTheProcess()
        {

        }
        public override String STATE_TAG
        {
            get { return "EndState"; }
        }
    }
}
