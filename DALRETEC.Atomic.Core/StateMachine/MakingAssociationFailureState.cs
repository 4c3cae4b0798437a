/*
 * Handles a meter whose DLMS association failed. In async mode it retries the LLS or HLS
 * association on meterParent up to MaxRetryCountAsync times and routes on each result. When the
 * retries are used up, or in sync mode, it does one of two things. For an async request to a
 * registerable meter, it hands the request back to the master. Otherwise it adds one error per
 * reading and moves to AllErrorServiceReportState. The async and blocking bodies follow the same
 * steps and pick the same next states.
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
    public class MakingAssociationFailureState : DlmsStateFoundMeter
    {
        public override string STATE_TAG => "MakingAssociationFailureState";

        /// <summary>
        /// The same byForce value is passed to every retry, so each try uses the mode chosen by
        /// whoever built this state.
        /// </summary>
        public bool byForce { get => _byForce; set => _byForce = value; }
        /// <summary>
        /// This holds the result that led into this state. Retries never overwrite it, so
        /// associationMessage and the final error codes always describe that first failure.
        /// </summary>
        public AssociationResult associationResult { get; set; }
        /// <summary>
        /// This returns empty when no result exists, for example after a forced association.
        /// </summary>
        public string associationMessage {
            get
            {
                if (associationResult != null)
                {
                    return associationResult.message;
                }
                return string.Empty;
            }
        }

        bool _byForce = false;
        /// <summary>
        /// byForce defaults to false. associationResult may be null, and the error path below
        /// handles that case.
        /// </summary>
        public MakingAssociationFailureState(DlmsStateMachine hemeterReadings, DlmsCosemMeter meterParent, AssociationResult associationResult, bool byForce = false) : base(hemeterReadings, meterParent)
        {
            this.associationResult = associationResult;
            this.byForce = byForce;
        }

        protected override async Task stateProcessAsync()
        {
            if (asyncFlag)
            {
                // The retry loop runs only in async mode. In sync mode the code goes straight to
                // error reporting.
                if (meterParent == null || meterParent.isMeterAlive == false)
                {
                    nextState = new FindOrMakeMeterFailureState(hemeterReadings);
                    return;
                }
                // retryMax is a byte, so at most 255 tries are made. With 0 the loop is skipped
                // and the failure is reported without any retry.
                byte retryMax = meterParent.MaxRetryCountAsync;
                // Worked example: with retryMax = 3, two FailedToMakeAssociation results followed
                // by Accepted end on i = 3 with DetectRequestTypeState. Three failures leave the
                // loop after i = 3 and fall through to the return-to-master or error branch.
                for (int i = 1; i <= retryMax; i++)
                {
                    // Liveness is checked again before each try, because the meter can drop while
                    // waiting.
                    if (meterParent == null || meterParent.isMeterAlive == false)
                    {
                        nextState = new FindOrMakeMeterFailureState(hemeterReadings);
                        return;
                    }
                    // Each try awaits a fresh association on the same meter object. Any exception
                    // it throws leaves this method and is logged by DlmsState.processAsync.
                    var result = await meterParent.MakeLlsOrHlsAssociationAsync(byForce);
                    switch (result.result)
                    {
                        case AssociationResult.MeterAssociationResult.Accepted:
                            // On success no error is recorded, and the same meter goes on to the
                            // request-type step.
                            nextState = new DetectRequestTypeState(hemeterReadings, meterParent);
                            return;
                        case AssociationResult.MeterAssociationResult.RejectedByMeter:
                            // This error carries no message text, unlike the errors after the
                            // loop, which attach associationMessage from the first result.
                            readingsError(hemeterReadings.ameterReadings.Readings, new ReadingQuality(Errors.ASSOCIATION_REJECTED_BY_METER, SystemIdentifierCode.HeadEndSystem));
                            nextState = new AllErrorServiceReportState(hemeterReadings);
                            return;
                        case AssociationResult.MeterAssociationResult.FailedToMakeAssociation:
                            // A failed attempt is retried until retryMax is used up. RejectedByHe
                            // and NotCompleted fall to the default case and throw.
                            continue;
                        default:
                            // This exception is caught in DlmsState.processAsync and passed to
                            // ExceptionInState.log. Any errors already collected are still passed
                            // on by gatherErrors.
                            throw new Exception("Unknown Association Result");
                    }
                }
            }
            // When retries run out, a registerable meter goes back to the master. The reason text
            // comes from the original associationResult, not from the last try.
            if (asyncFlag && meterParent.isItaRegisterableMeter)
            {
                // Because && short-circuits, meterParent is dereferenced here only in async mode,
                // where the null check before the loop has already passed. The readings are not
                // marked with errors on this path. Only the reason is attached to the
                // return-to-master state.
                nextState = new ChildrenHeMeterReadingState.RegisterAgainToMaster(hemeterReadings)
                {
                    reasonOfReturningToMaster = new ReadingQuality(Errors.MAKING_ASSOCIATION_ERROR, associationMessage, SystemIdentifierCode.HeadEndSystem)
                };
            }
            else
            {
                // In sync mode, or for a meter that is not registerable, the error code follows
                // the first result: only a rejection by the meter is reported on its own.
                if (associationResult != null)
                {
                    // RejectedByHe and FailedToMakeAssociation share the general association
                    // error. Only a meter-side rejection keeps its own code.
                    switch (associationResult.result)
                    {
                        case AssociationResult.MeterAssociationResult.RejectedByMeter:
                            readingsError(hemeterReadings.ameterReadings.Readings, new ReadingQuality(Errors.ASSOCIATION_REJECTED_BY_METER, associationMessage, SystemIdentifierCode.HeadEndSystem));
                            break;
                        case AssociationResult.MeterAssociationResult.RejectedByHe:
                        case AssociationResult.MeterAssociationResult.FailedToMakeAssociation:
                        default:
                            readingsError(hemeterReadings.ameterReadings.Readings, new ReadingQuality(Errors.MAKING_ASSOCIATION_ERROR, associationMessage, SystemIdentifierCode.HeadEndSystem));
                            break;
                    }
                }
                else
                {
                    // With no result, for example after a forced association, the error is
                    // recorded without a message.
                    readingsError(hemeterReadings.ameterReadings.Readings, new ReadingQuality(Errors.MAKING_ASSOCIATION_ERROR, SystemIdentifierCode.HeadEndSystem));
                }
                // Every path through this else branch ends in the error report state, with errors
                // added for all readings of the request.
                nextState = new AllErrorServiceReportState(hemeterReadings);
            }            
        }

        /// <summary>
        /// This is the blocking copy of stateProcessAsync and must be kept in step with it.
        /// </summary>
        protected override void stateProcess()
        {
            // Same gate as the async body: the blocking path retries only for InternalAsync or
            // ExternalAsync requests.
            if (asyncFlag)
            {
                if (meterParent == null || meterParent.isMeterAlive == false)
                {
                    nextState = new FindOrMakeMeterFailureState(hemeterReadings);
                    return;
                }
                // As in the async body, a value of 0 skips the loop entirely.
                byte retryMax = meterParent.MaxRetryCountAsync;
                for (int i = 1; i <= retryMax; i++)
                {
                    if (meterParent == null || meterParent.isMeterAlive == false)
                    {
                        nextState = new FindOrMakeMeterFailureState(hemeterReadings);
                        return;
                    }
                    // This is the blocking association call. It holds the calling thread for each
                    // try, so the total wait grows with retryMax.
                    var result = meterParent.MakeLlsOrHlsAssociation(byForce);
                    switch (result.result)
                    {
                        case AssociationResult.MeterAssociationResult.Accepted:
                            nextState = new DetectRequestTypeState(hemeterReadings, meterParent);
                            return;
                        case AssociationResult.MeterAssociationResult.RejectedByMeter:
                            readingsError(hemeterReadings.ameterReadings.Readings, new ReadingQuality(Errors.ASSOCIATION_REJECTED_BY_METER, SystemIdentifierCode.HeadEndSystem));
                            nextState = new AllErrorServiceReportState(hemeterReadings);
                            return;
                        case AssociationResult.MeterAssociationResult.FailedToMakeAssociation:
                            // This continue moves to the next i. When the last try fails, control
                            // leaves the loop and goes to the branch below.
                            continue;
                        default:
                            // The thrown exception is logged by DlmsState.process, the blocking
                            // counterpart of processAsync.
                            throw new Exception("Unknown Association Result");
                    }
                }
            }
            // This applies the same short-circuit rule as the async body, so a null meterParent is
            // never dereferenced in sync mode.
            if (asyncFlag && meterParent.isItaRegisterableMeter)
            {
                nextState = new ChildrenHeMeterReadingState.RegisterAgainToMaster(hemeterReadings)
                {
                    reasonOfReturningToMaster = new ReadingQuality(Errors.MAKING_ASSOCIATION_ERROR, associationMessage, SystemIdentifierCode.HeadEndSystem)
                };  
            }
            else
            {
                // This mapping must match the async body's, so both paths report identical codes
                // for the same first result.
                if (associationResult != null)
                {
                    switch (associationResult.result)
                    {
                        case AssociationResult.MeterAssociationResult.RejectedByMeter:
                            readingsError(hemeterReadings.ameterReadings.Readings, new ReadingQuality(Errors.ASSOCIATION_REJECTED_BY_METER, associationMessage, SystemIdentifierCode.HeadEndSystem));
                            break;
                        case AssociationResult.MeterAssociationResult.RejectedByHe:
                        case AssociationResult.MeterAssociationResult.FailedToMakeAssociation:
                        default:
                            readingsError(hemeterReadings.ameterReadings.Readings, new ReadingQuality(Errors.MAKING_ASSOCIATION_ERROR, associationMessage, SystemIdentifierCode.HeadEndSystem));
                            break;
                    }
                }
                else
                {
                    readingsError(hemeterReadings.ameterReadings.Readings, new ReadingQuality(Errors.MAKING_ASSOCIATION_ERROR, SystemIdentifierCode.HeadEndSystem));
                }
                // This transition mirrors the async body, so both execution modes reach the same
                // final reporting state.
                nextState = new AllErrorServiceReportState(hemeterReadings);
            }
        }
    }
}
