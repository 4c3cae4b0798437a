/*
 * Turns raw answers into reading values. Each request with a non-null answer is decoded by
 * DataIdentificationCodeTable using the reading's capture logical name. The result is wrapped in
 * an octet_string Simple element, and requests without an answer keep their existing value.
 */
using Dlt645;
using Solnevik.Models;
using System;
using System.Linq;
using System.Threading.Tasks;
using Hes.Models;

namespace Solnevik.Core.OnDemandStates
{
    public class SettingOutputState : SolnevikState
    {
        public override async Task doTheProcess()
        {
            //set the value of answers 
            var succesResults = this.solnevikStateMachine.buildReadings.Where(s => s.answer != null).ToList();
            foreach (SolnevikUriReading succesResult in succesResults)
            {
                succesResult.reading.Value = $"<Simple Type=\"octet_string\"><Val>{DataIdentificationCodeTable.decode(succesResult.reading.capture_Definition.logical_name, succesResult.answer)}</Val></Simple>";
            }
        }

        public override BaseState createNextState(string nextState)
        {
            // In async mode the results go to SendBackResults. Otherwise, EndState is passed
            // through createUnLockedOrOrdinaryState.
            if (asyncFlag)
            {
                return new SendBackResults();
            }
            else
            {
                return createUnLockedOrOrdinaryState(new EndState());
            }
        }

        public override string STATE_TAG => nameof(SettingOutputState);
    }
}
