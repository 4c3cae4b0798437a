/*
 * Opens an LLS or HLS association with the meter and picks the next state from the result.
 * Accepted leads to DetectRequestTypeState. A rejection by the meter marks every reading with
 * ASSOCIATION_REJECTED_BY_METER and goes to error reporting. A failure, or a rejection by the head
 * end, hands the result and the force flag to MakingAssociationFailureState. Any other result
 * throws, and the base class logs it.
 */
using System;
using System.Threading.Tasks;
using Contracts;
using DALRETEC.Atomic.Core.HeadEndModels.Meter;
using DALRETEC.Atomic.Core.StateMachine.ChildrenHeMeterReadingState;
using DALRETEC.Atomic.Core.StateMachine.HeMeterReadingsStateComponents;
using Hes.Models;

namespace DALRETEC.Atomic.Core.StateMachine
{
    internal class MakingAssociationState : DlmsStateFoundMeter
    {
        public override string STATE_TAG => "MakingAssociationState";
        /// <summary>
        /// Asks the meter to build a new association rather than reuse one. Retry paths such as
        /// SendingGbtFailureState set it to true.
        /// </summary>
        public bool _byForce { get; set; } = false;

        public MakingAssociationState(DlmsStateMachine hemeterReadings, DlmsCosemMeter meterParent, bool byForce = false) : base(hemeterReadings, meterParent)
        {
            this._byForce = byForce;
        }

        protected override async Task stateProcessAsync()
        {
            // Only ever turns the flag on. For example, a false flag becomes true for a meter that
            // wants a new association each time, and a true flag stays true.
            _byForce |= meterParent.shouldMakeAssociationEachTime();
            var associationResult = await meterParent.MakeLlsOrHlsAssociationAsync(_byForce);
            switch (associationResult.result)
            {
                case AssociationResult.MeterAssociationResult.Accepted:
                    nextState = new DetectRequestTypeState(hemeterReadings, meterParent);
                    break;
                case AssociationResult.MeterAssociationResult.RejectedByMeter:
                    readingsError(hemeterReadings.ameterReadings.Readings, new ReadingQuality(Errors.ASSOCIATION_REJECTED_BY_METER, SystemIdentifierCode.HeadEndSystem));
                    nextState = new AllErrorServiceReportState(hemeterReadings);
                    break;
                case AssociationResult.MeterAssociationResult.FailedToMakeAssociation:
                case AssociationResult.MeterAssociationResult.RejectedByHe:
                    // The force flag travels with the result, so the failure state knows whether a
                    // forced attempt has already failed.
                    nextState = new MakingAssociationFailureState(hemeterReadings, meterParent, associationResult, _byForce);
                    break;
                default:
                    throw new Exception("Unknown Association Result");
            }
        }

        /// <summary>
        /// The sync path calls the blocking association method directly instead of waiting on
        /// stateProcessAsync, using the same routing.
        /// </summary>
        protected override void stateProcess()
        {
            _byForce |= meterParent.shouldMakeAssociationEachTime();
            var associationResult = meterParent.MakeLlsOrHlsAssociation(_byForce);
            switch (associationResult.result)
            {
                case AssociationResult.MeterAssociationResult.Accepted:
                    nextState = new DetectRequestTypeState(hemeterReadings, meterParent);
                    break;
                case AssociationResult.MeterAssociationResult.RejectedByMeter:
                    readingsError(hemeterReadings.ameterReadings.Readings, new ReadingQuality(Errors.ASSOCIATION_REJECTED_BY_METER, SystemIdentifierCode.HeadEndSystem));
                    nextState = new AllErrorServiceReportState(hemeterReadings);
                    break;
                case AssociationResult.MeterAssociationResult.FailedToMakeAssociation:
                case AssociationResult.MeterAssociationResult.RejectedByHe:
                    nextState = new MakingAssociationFailureState(hemeterReadings, meterParent, associationResult, _byForce);
                    break;
                default:
                    throw new Exception("Unknown Association Result");
            }
        }
    }
}
