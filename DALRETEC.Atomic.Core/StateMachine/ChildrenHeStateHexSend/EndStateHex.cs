/*
 * Terminal state of the hex send chain: createNextState returns null for any name, so processAsync
 * leaves nextState null and no state follows.
 */
using Hes.Models;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.Core.StateMachine.ChildrenHeStateHexSend
{
    class EndStateHex : HeStateHex
    {
        public override string STATE_TAG
        {
            get
            {
                return base.STATE_TAG;
            }
        }
        public override async Task processAsync()
        {
            nextState = createNextState("NULL");
        }
        public override BaseState createNextState(string nextState)
        {
            return null;
        }
    }

}
