using DALRETEC.Atomic.Common.Logger;
using Solnevik.Core.Logger;
using System.Threading.Tasks;
using Hes.Models;

namespace Solnevik.Core.OnDemandStates
{
    public class SendingFailureState : SolnevikState
    {
        public override string STATE_TAG => nameof(SendingFailureState);

        public override async Task doTheProcess()
        {
            if (asyncFlag)
            {
                // In async mode a missing or dead meter cannot be retried here; this guard also
                // keeps the isItaRegisterableMeter check below from running on a null meter.
                if (solnevikMeter == null || !this.solnevikMeter.isMeterAlive)
                {
                    nextState = new FindOrMakeMeterFailureState();
                    return;
                }
            }



            //go on to the output if not all of the answers have failed
            //otherwise theres two options: if the meter is registerable register it again to master, otherwise all readings are errors
            if (this.solnevikStateMachine.buildReadings.Exists(meterRequest => !meterRequest.failedToSendReceive))
            {
                // One reading that got through is enough to produce output; the failed ones
                // already carry their error quality.
                nextState = new SettingOutputState();
            }
            else if (asyncFlag && this.solnevikMeter.isItaRegisterableMeter)
            {
                nextState = new RegisterAgainToMaster { reasonOfReturningToMaster = new Contracts.ReadingQuality(Contracts.Errors.DATA_TRANSFERING_ERROR, Contracts.SystemIdentifierCode.ITA_SERVICE) };
            }
            else
            {
                // Reached when nothing got through and the meter is not re-registered. Every
                // reading then becomes an error.
                nextState = new AllErrorsState(null);
            }
        }

        /// <summary>
        /// Ignores the argument and returns the state chosen in doTheProcess, so doTheProcess must
        /// run first.
        /// </summary>
        public override BaseState createNextState(string nextState)
        {
            return this.nextState;
        }
    }
}
