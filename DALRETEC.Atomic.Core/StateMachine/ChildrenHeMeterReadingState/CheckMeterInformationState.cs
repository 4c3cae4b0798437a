/*
 * Decides, for a meter that has already been found, whether its stored information must be fetched
 * first or whether reading can go on. stateProcessAsync chooses GetMeterInformationState when the
 * meter's own information is not set, or when its parent data concentrator's information was not
 * got from the master. Otherwise specifyNextStateInCaseOfInformationIsSet picks the route. The
 * chosen state is then wrapped in a lock-entry state when the meter asks to be locked.
 * checkAllMeterKeysAndInformations is static and is also called by InitialDcAndCheckInformation.
 */
using Contracts;
using static Contracts.Enums;
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Common.LockingClasses;
using DALRETEC.Atomic.Core.CosemApdus;
using System;
using DALRETEC.Atomic.Core.DataConcentratorSpecific_Packets;
using DALRETEC.Atomic.Core.HeadEndModels.Dcus;
using DALRETEC.Atomic.Core.HeadEndModels.Meter;
using DALRETEC.Atomic.Core.StateMachine.HeMeterReadingsStateComponents;
using DALRETEC.Atomic.RF;
using Hes.Models;
using Hes.Models.LockingStates;
using Hes.Models.TransportLayers;
using static DALRETEC.Atomic.Core.DataConcentratorSpecific_Packets.LyDc12DirectToMeterWrapper;
using DALRETEC.Atomic.Common.Logger;
using System.Collections.Generic;
using System.Threading.Tasks;
using DALRETEC.Atomic.Core.HeadEndModels.Meter.DlmsCosemMeterChildren;

namespace DALRETEC.Atomic.Core.StateMachine.ChildrenHeMeterReadingState
{
    public class CheckMeterInformationState : DlmsStateFoundMeter
    {
        public CheckMeterInformationState(DlmsStateMachine hemeterReadings, DlmsCosemMeter madeMeter) : base(hemeterReadings, madeMeter) { }
        public override string STATE_TAG
        {
            get { return "CheckMeterInformationState"; }
        }
        protected override async Task stateProcessAsync()
        {
            // The parent check only applies when a parent data concentrator exists, so a direct
            // meter with its information set always takes the else branch.
            if ((!meterParent.meterInfo.informationSetForMeter) ||
               ((meterParent.parentDc != null) && (!meterParent.parentDc.meterInfo.informationGotFromMaster)))
            {
                nextState = new GetMeterInformationState(hemeterReadings, meterParent);
            }
            else
            {
                specifyNextStateInCaseOfInformationIsSet();
            }
            // The lock check runs last, so the lock decision applies to whichever branch set
            // nextState.
            nextState = createNextLockedOrOrdinaryState((DlmsStateFoundMeter)nextState);
        }
        /// <summary>
        /// Virtual and public because GetMeterInformationState calls it again after fetching the
        /// information. Meters behind a data concentrator defer their key checks to
        /// InitialDcAndCheckInformation.
        /// </summary>
        public virtual void specifyNextStateInCaseOfInformationIsSet()
        {
            //>>>  make association then request Data
            if (meterParent.parentDc != null)
            {
                nextState = new InitialDcAndCheckInformation(hemeterReadings, meterParent);
            }
            else
            {
                // Every error found is written against all readings of the request, not only one
                // reading, before the error report state takes over.
                List<Error> res = checkAllMeterKeysAndInformations(meterParent);
                if (res.Count != 0)
                {
                    foreach (var rs in res)
                        readingsError(hemeterReadings.ameterReadings.Readings,
                         new ReadingQuality(rs));
                    nextState = new AllErrorServiceReportState(hemeterReadings);

                }
                else
                {

                    nextState = new MakingAssociationState(hemeterReadings, meterParent);
                }
            }
        }
        /// <summary>
        /// Returns an empty list when nothing is missing. Only null is tested, so an empty password
        /// or key passes. Keys are checked only when ciphering is on both globally and for this
        /// meter. For example, with both flags on, EK set and AK null, the list has one entry.
        /// </summary>
        public static List<Error> checkAllMeterKeysAndInformations(DlmsCosemMeter meter)
        {
            List<Error> error = new List<Error>();
            if (meter.meterInfo.LlsPassword == null)
            {
                error.Add(Errors.lssPasswordIsNullOrEmpty(meter.LogicalDeviceName.DeviceName));
            }
            if (ConfigurableConsts.CipheringEnabled && meter.meterInfo.CipheringEnabled)
            {
                if (meter.meterInfo.EK_GlobalUnicast == null || meter.meterInfo.AK_GlobalUnicast == null)
                    error.Add(Errors.akOrEkIsEmptyInCiphering(meter.LogicalDeviceName.DeviceName));
            }
            return error;
        }
        private BaseState createNextLockedOrOrdinaryState(DlmsStateFoundMeter heState)
        {
            // Error report states are returned as they are, with no locking. The exact type is
            // compared, so a subclass of AllErrorServiceReportState would still go through the
            // lock check.
            if (heState.GetType() == typeof(AllErrorServiceReportState)) return heState;
            Tuple<bool, ILockingClass> lockingData = heState.meterParent.checkWhetherMeterNeedToBeLocked();

            if (lockingData.Item1)
            {
                // The locking class is stored on the shared state machine so that later states,
                // such as RegisterAgainToMaster and ReleaseAssociationState, can see it and leave
                // the lock through ExitLockedState.
                heState.hemeterReadings.lockingClass = lockingData.Item2;
                BaseState s = new EnterLockedState(heState, heState.meterParent, heState.hemeterReadings.lockingClass);
                return s;
            }
            return heState;



        }
    }
}
