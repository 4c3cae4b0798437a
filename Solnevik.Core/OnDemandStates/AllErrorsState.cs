/*
 * Terminal error state. It marks every reading of the request with one ReadingQuality and then
 * ends the run. Asynchronous runs go on to SendBackResults, which hands the gathered errors back.
 * Synchronous runs end in EndState, behind a lock-release state when the machine holds a lock.
 */
using System.Linq;
using Solnevik.Models;
using System.Threading.Tasks;
using Hes.Models;
using Contracts;

namespace Solnevik.Core.OnDemandStates
{
    public class AllErrorsState : SolnevikState
    {
        private ReadingQuality errorReadingQuality;
        public override BaseState createNextState(string nextState)
        {
            if (asyncFlag)
            {
                return new SendBackResults();
            }
            else
            {
                return createUnLockedOrOrdinaryState(new EndState());
            }
        }
        public AllErrorsState(ReadingQuality errorReadingQuality)
        {
            this.errorReadingQuality = errorReadingQuality;
        }
        public async override Task doTheProcess()
        {
            // A null quality means the previous state has already recorded its errors, as
            // CheckMeterInformationState does.
            if (errorReadingQuality != null)
            {
                readingsError(solnevikStateMachine.aMeterReadings.Readings.Select(urd => urd.reading).ToList(), errorReadingQuality);

            }
        }
        public override string STATE_TAG => "AllErrorsState";
    }
}
