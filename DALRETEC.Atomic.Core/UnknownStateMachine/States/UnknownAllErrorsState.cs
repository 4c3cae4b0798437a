/*
 * Marks every reading of the machine with one error quality, given when the state is created. It
 * then moves to SendBackResults for async requests, or to EndState otherwise.
 */
using Contracts;
using Hes.Models;
using DALRETEC.Atomic.Core.UnknownStateMachine;
using System.Linq;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.Core.UnknownStateMachine.States
{
    public class UnknownAllErrorsState:UnknownState
    {
        private ReadingQuality errorReadingQuality;

        public override BaseState createNextState(string nextState)
        {
            
                // asyncFlag comes from the previous state, through initializeNextState or through
                // the object initializer in LogToMasterUnknownState.
                if (asyncFlag)
                {
                    return new SendBackResults();
                }
                else
                {
                    return new EndState();
                }
            
        }

        public UnknownAllErrorsState(ReadingQuality errorReadingQuality) : base()
        {
            this.errorReadingQuality = errorReadingQuality;
        }
        public async override Task doTheProcess()
        {
            // ToList makes a new list holding the same Reading objects, so the error service works
            // on those readings and not on the machine's list itself.
            readingsError(UnknownStateMachine.ameterReadings.Readings.ToList(), errorReadingQuality);
        }

        public override string STATE_TAG
        {
            get { return "UnknownAllErrorsState"; }
        }
    }
}
