/*
 * Entry state of a DLMS meter-readings run: it does no work itself and moves straight to
 * FindOrMakeMeterState on the same state machine.
 */
using DALRETEC.Atomic.Core.HeadEndModels;
using Hes.Models;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.Core.StateMachine
{
    class State0HeMeterReadings : DlmsState
    {
        public State0HeMeterReadings(DlmsStateMachine hemeterReadings) : base(hemeterReadings)
        {

        }

        override public string STATE_TAG
        {
            get { return "State0"; }
        }
        
        override protected async Task stateProcessAsync()
        {
            nextState = new FindOrMakeMeterState(hemeterReadings);

        }
    }
   
}
