/*
 * Checks that the found meter has the information a request needs before any requests are built.
 * If the meter's information was never loaded, GetMeterInformationState fetches it first.
 * Otherwise the password is checked, and both unicast keys are checked when ciphering is on both
 * in configuration and for the meter. Any missing item is recorded as an error against every
 * reading and the run goes to AllErrorsState. With no errors, the run takes the meter lock and
 * moves to MakeRequestState.
 */
using Contracts;
using DALRETEC.Atomic.Common;
using Hes.Models;
using Solnevik.Models;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Solnevik.Core.OnDemandStates
{
    public class CheckMeterInformationState : SolnevikState
    {
        public override string STATE_TAG => "CheckMeterInformationState";
        public override BaseState createNextState(string nextState)
        {
            if (!this.solnevikMeter.meterInfo.informationSetForMeter)
            {
                return new GetMeterInformationState();
            }
            else
            {
                return specifyNextStateInCaseOfInformationIsSet();
            }
        }
        public virtual BaseState specifyNextStateInCaseOfInformationIsSet()
        {
            List<Error> errors = checkAllMeterKeysAndInformations(this.solnevikMeter);
            BaseState heNextState;
            if (errors.Count != 0)
            {
                foreach (var error in errors)
                {
                    // Each error is applied to all readings, so two errors give each reading two
                    // entries in readyErrors.
                    readingsError(solnevikStateMachine.aMeterReadings.Readings.Select(x => x.reading).ToList(), new ReadingQuality (error, SystemIdentifierCode.OperationIdentifierIn));
                }
                // Null is passed because the errors are already in readyErrors, so AllErrorsState
                // adds nothing more.
                heNextState = new AllErrorsState(null);
            }
            else
            {
                // SolnevikMeter always asks for the lock, so MakeRequestState runs wrapped in
                // EnterLockedState.
                heNextState = createNextLockedOrOrdinaryState(new MakeRequestState());
            }
            return heNextState;
        }

        public static List<Error> checkAllMeterKeysAndInformations (SolnevikMeter meter)
        {
            List<Error> errList = new List<Error>();

            if (meter.meterInfo.LlsPassword == null)
            {
                errList.Add(Errors.lssPasswordIsNullOrEmpty(meter.LogicalDeviceName.DeviceName));
            }

            // Keys are required only when ciphering is enabled both globally and for this meter;
            // the password check applies in every case.
            if (ConfigurableConsts.CipheringEnabled && meter.meterInfo.CipheringEnabled)
            {
                if ((meter.meterInfo.EK_GlobalUnicast == null) || (meter.meterInfo.AK_GlobalUnicast == null))
                    errList.Add(Errors.akOrEkIsEmptyInCiphering(meter.LogicalDeviceName.DeviceName));
            }


            return errList;
        }
        public override async Task doTheProcess()
        {

        }
    }
}
