/*
 * Turns the pending readings into meter requests of one chosen APDU tag and moves to blocking, or
 * fails every reading when none could be built. RequestBuilder gets this state and the tag picked
 * by DetectRequestTypeState, and its result replaces the state machine's meterRequests, which
 * BlockingState then reads.
 */
using DALRETEC.Atomic.Core.CosemApdus;
using DALRETEC.Atomic.Core.HeadEndModels.Meter;
using DALRETEC.Atomic.Core.StateMachine;
using DALRETEC.Atomic.Core.StateMachine.ChildrenHeMeterReadingState;
using Hes.Models;
using System.Threading.Tasks;
namespace DALRETEC.Atomic.Core.StateMachine
{
    internal class BuildMeterRequestsState : DlmsStateFoundMeter
    {
        /// <summary>
        /// Passed to RequestBuilder to decide which kind of request it builds.
        /// </summary>
        public TAG tag { get; set; }

        public override string STATE_TAG => nameof(BuildMeterRequestsState);

        public BuildMeterRequestsState(DlmsStateMachine hemeterReadings, DlmsCosemMeter meterParent,TAG tag) : base(hemeterReadings, meterParent)
        {
            this.tag = tag;
        }

        protected override async Task stateProcessAsync()
        {
            var madeRequests = new ChildrenHeMeterReadingState.BuildMeterRequestsState.RequestBuilder(this,tag).BuildRequest(hemeterReadings.ameterReadings.Readings);
            // An empty result counts as a build failure for all readings, not as nothing to send.
            if (madeRequests.Count > 0)
            {
                hemeterReadings.meterRequests = madeRequests;
                nextState = new BlockingState(hemeterReadings, meterParent);
            }
            else
            {
                readingsError(hemeterReadings.ameterReadings.Readings, new Contracts.ReadingQuality(Contracts.Errors.BUILDING_METER_REQUEST_ERROR, Contracts.SystemIdentifierCode.DlmsCosemCore));
                nextState = new AllErrorServiceReportState(hemeterReadings, meterParent);
            }
        }
    }
}
