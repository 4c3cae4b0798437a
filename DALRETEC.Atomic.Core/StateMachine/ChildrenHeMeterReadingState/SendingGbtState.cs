/*
 * Sends each built meter request to the meter by general block transfer and records errors on its
 * readings. A missing or dead meter goes straight to the failure state. A request is sent only if
 * it was built and an invoke id can be obtained for it. Any request marked as failed to send or
 * receive routes the flow to SendingGbtFailureState; otherwise it goes to SettingOutputState.
 */
using System;
using Contracts;
using DALRETEC.Atomic.Core.CosemApdus;
using DALRETEC.Atomic.Core.HeadEndModels.Meter;
using DALRETEC.Atomic.Core.StateMachine.HeMeterReadingsStateComponents;
using Hes.Models;
using System.Linq;
using DALRETEC.Atomic.Core.HeadEndModels;
using DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.WrapperBasedComponents;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.Core.StateMachine.ChildrenHeMeterReadingState
{
    class SendingGbtState : DlmsStateFoundMeter
    {
        public override string STATE_TAG
        {
            get { return "SendingGbtState"; }
        }
        public SendingGbtState(DlmsStateMachine hemeterReadings, DlmsCosemMeter meterParent) : base(hemeterReadings, meterParent) { }

        protected override async Task stateProcessAsync()
        {
            // The null check comes first, so isMeterAlive is never read on a null meter.
            if (meterParent == null || !meterParent.isMeterAlive)
            {
                nextState = new SendingGbtFailureState(hemeterReadings, meterParent);
                return;
            }
           
            foreach (MeterRequest mr in hemeterReadings.meterRequests)
            {
                // Requests that failed to build are skipped silently here; their errors are not
                // added again.
                if (!mr.FailedToBuild)
                {
                    // Without an invoke id the request is not sent. Its readings get an error, but
                    // failedToSendOrReceive stays false, so this alone does not route to the
                    // failure state.
                    if(mr.yieldInvokeId(meterParent))
                    {
                        Gbt gbt = new Gbt(meterParent);

                        // Only the first built block is passed in; the Gbt instance is expected to
                        // drive the rest of the transfer.
                        await gbt.onClientDecideToGbtTransfer(mr.buildBlocks.First());
                        mr.Response = gbt.getResult();
                        ReadingQuality error = gbt.getError();
                        if (error != null)
                        {
                            mr.failedToSendOrReceive = true;
                            readingsError(mr.Readings, error);

                        }
                    }
                    else
                    {
                        readingsError(mr.Readings, new ReadingQuality(Errors.METER_NO_INVOKE_ID_ERROR,
                         Contracts.SystemIdentifierCode.xDlmsMeterError));
                    }
                }

            }
            // One failed request is enough to send the whole batch to the failure state.
            if (hemeterReadings.meterRequests.Exists(m => m.failedToSendOrReceive))
            {
                nextState = new SendingGbtFailureState(hemeterReadings, meterParent);
            }
            else
            {
                nextState = new SettingOutputState(hemeterReadings, meterParent);
            }
        }
    }
}
