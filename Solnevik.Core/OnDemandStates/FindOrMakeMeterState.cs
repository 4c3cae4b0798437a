/*
 * Looks up the connected meter named in the request and picks the path from there. A blank name
 * fails the readings at once. A name with no connected meter goes to the disconnected-meter
 * handling, and a found meter moves on to checking its information. The two quality fields stay
 * null unless doTheProcess sets them, and createNextState tests them in that order.
 */
using Contracts;
using Hes.Models;
using Solnevik.Models;
using System;
using System.Threading.Tasks;

namespace Solnevik.Core.OnDemandStates
{
    class FindOrMakeMeterState : SolnevikState
    {
        private ReadingQuality METER_IS_NOT_DEFINED = null;
        private ReadingQuality METER_NOT_FOUND = null;

        public override string STATE_TAG => "FindOrMakeMeterState " ;

        public override async Task doTheProcess()
        {
            // A name made only of spaces counts as not defined, and the lookup is skipped.
            if (string.IsNullOrEmpty(solnevikStateMachine.aMeterReadings.Meter.Name.Trim()))
            {
                METER_IS_NOT_DEFINED = new ReadingQuality(Contracts.Errors.METER_IS_NOT_DEFINED, SystemIdentifierCode.MeterConnectionIn);
                return;
            }
            SolnevikMeter foundMeter = (SolnevikMeter)ConnectedMeters.GetMeter(solnevikStateMachine.aMeterReadings.Meter);
            // The meter is stored even when the lookup returns null; successors get it copied by
            // initializeNextState.
            this.solnevikMeter = foundMeter;
            if (foundMeter == null)
            {
               METER_NOT_FOUND = new ReadingQuality(Contracts.Errors.METER_IS_DISCONNECTED_FROM_BEGINNIG, Contracts.SystemIdentifierCode.MeterConnectionIn);
            }
        }

        public override BaseState createNextState(string nextState)
        {
            if(METER_IS_NOT_DEFINED != null)
            {
                return new AllErrorsState(METER_IS_NOT_DEFINED);
            }else if(METER_NOT_FOUND != null)
            {
                return new FindOrMakeMeterFailureState();
            }
            else
            {
                return new CheckMeterInformationState();
            }
        }
    }
}
