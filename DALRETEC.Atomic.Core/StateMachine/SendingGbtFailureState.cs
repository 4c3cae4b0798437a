/*
 * Chooses what follows a failed general block transfer. An expired or forcibly closed association,
 * or a dead meter on async requests, is routed to reconnection. If any meter request was built and
 * exchanged, processing carries on with what was received. Otherwise every reading fails with
 * GENERAL_BLOCK_TRANSFER_ERROR, or, for an async request on a registerable meter, the request is
 * handed back to the master.
 */
using Contracts;
using DALRETEC.Atomic.Core.HeadEndModels.Meter;
using Hes.Models;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.Core.StateMachine
{
    public class SendingGbtFailureState : DlmsStateFoundMeter
    {
        public override string STATE_TAG => "SendingGbtFailureState";
        public SendingGbtFailureState(DlmsStateMachine hemeterReadings, DlmsCosemMeter meterParent) : base(hemeterReadings, meterParent)
        { }

        protected override async Task stateProcessAsync()
        {
            if (asyncFlag)
            {
                // A missing or dead meter cannot be reused, so the meter is looked up or built
                // again from scratch.
                if (meterParent == null || meterParent.isMeterAlive == false)
                {
                    nextState = new FindOrMakeMeterFailureState(hemeterReadings);
                    return;
                }
                else if (hemeterReadings.meterRequests.Exists(meterReq => meterReq.AssociationExpired || meterReq.AssociationClosedForcably))
                {
                    // Async requests go through the association failure path with no result and
                    // with force set, instead of trying again here.
                    nextState = new MakingAssociationFailureState(hemeterReadings, meterParent, null, true);
                    return;
                }
            }
            else
            {
                if (hemeterReadings.meterRequests.Exists(meterReq => meterReq.AssociationExpired || meterReq.AssociationClosedForcably))
                {
                    // Sync requests retry the association at once, forcing a new one.
                    nextState = new MakingAssociationState(hemeterReadings, meterParent, true);
                    return;
                }
            }
            // One request that was built and sent or received without failure is enough to carry
            // on with partial output.
            if (hemeterReadings.meterRequests.Exists(meterRequest => meterRequest.FailedToBuild == false && meterRequest.failedToSendOrReceive == false))
            {
                nextState = new SettingOutputState(hemeterReadings, meterParent);
            }
            else//نباید ادامه پیدا کند
            {
                if (asyncFlag)
                {
                    if (meterParent.isItaRegisterableMeter)
                    {
                        // The request goes back to the master with the block transfer error as the
                        // reason; no per-reading errors are recorded on this path.
                        nextState = new ChildrenHeMeterReadingState.RegisterAgainToMaster(hemeterReadings)
                        {
                            reasonOfReturningToMaster = new ReadingQuality(Errors.GENERAL_BLOCK_TRANSFER_ERROR, SystemIdentifierCode.HeadEndSystem)
                        };
                    }
                    else
                    {
                        readingsError(hemeterReadings.ameterReadings.Readings, new ReadingQuality(Errors.GENERAL_BLOCK_TRANSFER_ERROR, SystemIdentifierCode.HeadEndSystem));
                        nextState = new AllErrorServiceReportState(hemeterReadings);
                    }
                }
                else
                {
                    readingsError(hemeterReadings.ameterReadings.Readings, new ReadingQuality(Errors.GENERAL_BLOCK_TRANSFER_ERROR, SystemIdentifierCode.HeadEndSystem));
                    nextState = new AllErrorServiceReportState(hemeterReadings);
                }
            }
        }
    }
}
