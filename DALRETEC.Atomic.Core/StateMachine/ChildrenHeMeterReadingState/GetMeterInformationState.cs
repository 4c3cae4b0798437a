/*
 * Fetches fresh information for a meter and, when it has one, for its parent data concentrator,
 * then reuses the routing inherited from CheckMeterInformationState to choose the next state.
 * Async and sync versions do the same steps in the same order.
 */
using Contracts;
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Common.LockingClasses;
using DALRETEC.Atomic.Core.HeadEndModels.Dcus;
using DALRETEC.Atomic.Core.HeadEndModels.Meter;
using DALRETEC.Atomic.Core.StateMachine.HeMeterReadingsStateComponents;
using Hes.Models.LockingStates;
using System;
using System.Threading.Tasks;
using DALRETEC.Atomic.Core.HeadEndModels.Meter.DlmsCosemMeterChildren;
using DALRETEC.Atomic.Common.Logger;
using DALRETEC.Atomic.Core.CosemApdus;
using DALRETEC.Atomic.Core.DataConcentratorSpecific_Packets;
using DALRETEC.Atomic.RF;
using Hes.Models.TransportLayers;
using static DALRETEC.Atomic.Core.DataConcentratorSpecific_Packets.LyDc12DirectToMeterWrapper;
using static Hes.Models.TransportLayers.IConnectionManager;

namespace DALRETEC.Atomic.Core.StateMachine.ChildrenHeMeterReadingState
{
    public class GetMeterInformationState : CheckMeterInformationState
    {
        public override string STATE_TAG
        {
            get { return "GetMeterInformationState"; }
        }
        public GetMeterInformationState(DlmsStateMachine hemeterReadings, DlmsCosemMeter meterParent)
            : base(hemeterReadings, meterParent)
        { ExceptionInState = new LogToFileDlmsState(this); }

        /// <summary>
        /// This override replaces the base process, so the lock wrapping done in
        /// CheckMeterInformationState.stateProcessAsync is not applied again here. The information
        /// must be loaded before specifyNextStateInCaseOfInformationIsSet runs its key checks.
        /// </summary>
        protected override async Task stateProcessAsync()
        {
            await getMeterAndItsParentInformationsAsync();
            specifyNextStateInCaseOfInformationIsSet();

        }
        public async Task getMeterAndItsParentInformationsAsync()
        {
            // The meter's information is loaded first; the parent's is loaded only when a parent
            // data concentrator is attached.
            await meterParent.getMeterInsformationAsync();
           if (meterParent.parentDc != null)
            {
                await meterParent.parentDc.getMeterInsformationAsync();
               
            }
        }
        protected override void stateProcess()
        {
            getMeterAndItsParentInformations();
            specifyNextStateInCaseOfInformationIsSet();
            
        }
        public void getMeterAndItsParentInformations()
        {
          meterParent.getMeterInsformation();
            if (meterParent.parentDc != null)
            {
              meterParent.parentDc.getMeterInsformation();
                
            }
        }
    }
}
