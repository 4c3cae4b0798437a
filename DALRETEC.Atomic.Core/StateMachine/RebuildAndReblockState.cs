/*
 * Recovers meter requests whose build step failed, either by marking their readings as errors or
 * by rebuilding them as normal requests and splitting them into blocks again. stateProcessAsync
 * gathers every request flagged FailedToBuild and pools their readings, then takes one of two
 * paths. Both paths set nextState to SendingState when something can still be sent, or to
 * AllErrorServiceReportState otherwise. The state reads and rewrites the meterRequests list shared
 * through the owning state machine.
 */
using DALRETEC.Atomic.Core.CosemApdus;
using DALRETEC.Atomic.Core.HeadEndModels;
using DALRETEC.Atomic.Core.HeadEndModels.Meter;
using Hes.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DALRETEC.Atomic.Core;
using static Contracts.Enums;
using Contracts;
using DALRETEC.Atomic.Common.Logger;

namespace DALRETEC.Atomic.Core.StateMachine
{
    internal class RebuildAndReblockState : DlmsStateFoundMeter
    {
        /// <summary>
        /// Passed to the block builder; when true, stateProcessAsync skips rebuilding and only
        /// reports the failed readings.
        /// </summary>
        public bool gbtEnabled
        {
            get;
            set;
        }

        public override string STATE_TAG
        {
            get
            {
                return "RebuildAndReblockState";
            }
        }

        public RebuildAndReblockState(DlmsStateMachine hemeterReadings, DlmsCosemMeter meterParent, bool gbtEnabled)
            : base(hemeterReadings, meterParent)
        {
            this.gbtEnabled = gbtEnabled;
        }

        protected async override Task stateProcessAsync()
        {
            // This is a lazy query, so each enumeration re-reads meterRequests and sees the
            // FailedToBuild flags as they stand at that moment.
            IEnumerable<MeterRequest> failedMeterRequests = hemeterReadings.meterRequests.Where(m => m.FailedToBuild);
            List<Reading> failedReadings = new List<Reading>();
            foreach (MeterRequest failedRequest in failedMeterRequests)
            {
                
                failedReadings.AddRange(failedRequest.Readings);
            }
            // With GBT enabled no rebuild is attempted: the failed readings are reported and the
            // remaining requests go on.
            if (gbtEnabled)
            {
                normalTagFailureProcess(failedMeterRequests, failedReadings);
                return;
            }
            //then check if the meter requests were get, action or set
            else if (failedMeterRequests.First().RequestTag == TAG.Action_Request_Normal || failedMeterRequests.First().RequestTag == TAG.Get_Request_Normal ||
                failedMeterRequests.First().RequestTag == TAG.Set_Request_Normal)
            {
                normalTagFailureProcess(failedMeterRequests, failedReadings);
            }
            else
            {
                listTagFailureProcess(failedMeterRequests, failedReadings, meterParent);
            }
        }

        private void listTagFailureProcess(IEnumerable<MeterRequest> failedMeterRequests, List<Reading> failedReadings, DlmsCosemMeter meter)
        {
            // Maps the request type to the matching normal tag for the rebuilt requests; if the
            // type is none of Action, Get or Set, the tag stays APDU.
            TAG currentTag = TAG.APDU;

            if (hemeterReadings.mdmBasicRequestType == MdmBasicRequestType.Action)
                currentTag = TAG.Action_Request_Normal;
            if (hemeterReadings.mdmBasicRequestType == MdmBasicRequestType.Get)
                currentTag = TAG.Get_Request_Normal;
            if (hemeterReadings.mdmBasicRequestType == MdmBasicRequestType.Set)
                currentTag = TAG.Set_Request_Normal;

            // Rebuilds requests from the pooled readings of every failed request, using the normal
            // tag chosen above.
            List<MeterRequest> newMeterRequest = new ChildrenHeMeterReadingState.BuildMeterRequestsState.RequestBuilder(this, currentTag).BuildRequest(failedReadings);

            // The failed originals are removed before their replacements are appended, so they are
            // not sent alongside them.
            hemeterReadings.meterRequests.RemoveAll((MeterRequest req) => failedMeterRequests.Contains(req));
            if (newMeterRequest.Count > 0)
            {
                foreach (MeterRequest request in newMeterRequest)
                {
                    try
                    {
                        bool logIt = false;
                        // Splits the request into blocks sized by the meter's
                        // ServerMaxReceivePduSize. An exception here marks only this request as
                        // failed, and the loop goes on with the rest; logIt is not read
                        // afterwards.
                        request.buildBlocks = BlockingState.newGetBlocks(request, gbtEnabled, this.meterParent.ServerMaxReceivePduSize, out logIt, meter);
                        request.FailedToBuild = false;
                    }
                    catch (Exception)
                    {
                        request.FailedToBuild = true;
                    }
                }
                hemeterReadings.meterRequests.AddRange(newMeterRequest);
                foreach (MeterRequest request3 in newMeterRequest)
                {
                    if (request3.FailedToBuild)
                    {
                        // Readings of rebuilt requests that still could not be split into blocks
                        // get BLOCKS_MAKING_ERROR.
                        readingsError(request3.Readings, new ReadingQuality(Contracts.Errors.BLOCKS_MAKING_ERROR, SystemIdentifierCode.RF));
                    }
                }

                // Checks the whole list, including requests that never failed. For example, two
                // good requests plus one rebuilt request that failed still go to SendingState;
                // only when every entry is FailedToBuild are all errors reported.
                if (hemeterReadings.meterRequests.Exists(req => !req.FailedToBuild))
                {
                    nextState = new SendingState(hemeterReadings, meterParent);
                }
                else
                {
                    nextState = new AllErrorServiceReportState(hemeterReadings, meterParent);
                }
            }
            else
            {
                // When the builder returns nothing, every reading of the meter's reading set is
                // marked with the building error, not only the failed ones.
                readingsError(hemeterReadings.ameterReadings.Readings, new ReadingQuality(Contracts.Errors.BLOCKING_AND_BUILDING_METER_REQUEST_ERROR, SystemIdentifierCode.RF));
                nextState = new AllErrorServiceReportState(hemeterReadings, meterParent);
            }
        }

        private void normalTagFailureProcess(IEnumerable<MeterRequest> failedMeterRequests, List<Reading> failedReadings)
        {
            // All pooled failed readings are marked first; the failed requests stay in
            // meterRequests with FailedToBuild set.
            readingsError(failedReadings, new ReadingQuality(Contracts.Errors.BLOCKING_AND_BUILDING_METER_REQUEST_ERROR, SystemIdentifierCode.RF));
            // Example: 3 requests with all 3 failed go to AllErrorServiceReportState, while 1
            // failed out of 3 goes to SendingState, which skips requests flagged FailedToBuild.
            if (failedMeterRequests.Count() == hemeterReadings.meterRequests.Count())
            {
                nextState = new AllErrorServiceReportState(hemeterReadings, meterParent);
            }
            else
            {
                nextState = new SendingState(hemeterReadings, meterParent);
            }
        }
    }
}
