/*
 * Loads the meter's information from the meter, then applies the same password and key checks as
 * the base class. It does not test again whether the information is set, so it never loops back to
 * itself. Its constructor replaces the default exception logger with the file logger.
 */
using System;
using System.Threading.Tasks;
using Hes.Models;
using Solnevik;
using Solnevik.Models;
using Contracts;


namespace Solnevik.Core.OnDemandStates
{
    public class GetMeterInformationState : CheckMeterInformationState
    {
        public override string STATE_TAG => "GetMeterInformationState";
        public GetMeterInformationState()
        {
            ExceptionInState = new Logger.LogToFileSolnevikState(this);
        }
        public override async Task doTheProcess()
        {
            await getMeterAndItsParentInformations();
        }
        public override BaseState createNextState(string nextState)
        {
            return specifyNextStateInCaseOfInformationIsSet();
        }
        public async Task getMeterAndItsParentInformations()
        {
            await solnevikMeter.getMeterInsformationAsync();
        }
    }
}
