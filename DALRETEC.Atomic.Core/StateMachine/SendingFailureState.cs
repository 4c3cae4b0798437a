/*
 * Handles requests that were built but failed to be sent or answered, and decides whether to
 * retry, re-associate or give up. In async mode it makes up to MaxRetryCountAsync resend passes;
 * before each pass it checks that the meter is still alive and that no association has expired or
 * been closed by force. In sync mode it does not resend; it only re-associates when an association
 * was lost. The next state then depends on whether any request now stands built and delivered.
 * stateProcessAsync and stateProcess make the same decisions, but only the async one awaits
 * SendAsync and writes before and after debug logs.
 */
using Hes.Models;
using Contracts;
using static Contracts.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DALRETEC.Atomic.Core.HeadEndModels.Meter;
using DALRETEC.Atomic.Core.HeadEndModels;
using DALRETEC.Atomic.Core;
using DALRETEC.Atomic.Common.Logger;

namespace DALRETEC.Atomic.Core.StateMachine
{
    internal class SendingFailureState : DlmsStateFoundMeter
	{
		public override string STATE_TAG
		{
			get
			{
				return "SendingFailureState";
			}
		}

		public SendingFailureState(DlmsStateMachine hemeterReadings, DlmsCosemMeter meterParent)
			: base(hemeterReadings, meterParent)
		{
		}

		protected async override Task stateProcessAsync()
        {
            // Writes one entry per reading with its ID, the accumulated debug text and the current
            // time; the matching after log is written only when no early return occurs.
            DebugFileLogger fileLogger = new DebugFileLogger();
            fileLogger.logFilePath = "beforesendingfailurestate";
            foreach (Contracts.Reading readingg in this.hemeterReadings.ameterReadings.Readings)
            {
                fileLogger.writeEntry(readingg.ReadingId.ToString() +" "+hemeterReadings.debugSb?.ToString() +DateTime.Now.ToString());
            }
            if (base.asyncFlag)
			{
				// With a missing or dead meter there is nothing to resend to, so control goes to
				// the meter failure state without a meter reference.
				if (meterParent == null || !meterParent.isMeterAlive)
				{
					nextState = new FindOrMakeMeterFailureState(hemeterReadings);
					return;
				}
				byte maxRetryOpeningCounter = meterParent.MaxRetryCountAsync;
				// Example: a MaxRetryCountAsync of 3 gives up to three resend passes, and 0 skips
				// the loop. Passes still run after every request has succeeded, but then the
				// filter selects nothing.
				for (int i = 1; i <= maxRetryOpeningCounter; i++)
				{
					if (meterParent == null || !meterParent.isMeterAlive)
					{
						nextState = new FindOrMakeMeterFailureState(hemeterReadings);
						return;
					}
					// A lost association makes further sends pointless, so the machine moves to
					// the association failure state with byForce set.
					if (hemeterReadings.meterRequests.Exists((MeterRequest meterReq) => meterReq.AssociationExpired || meterReq.AssociationClosedForcably))
					{
						nextState = new MakingAssociationFailureState(hemeterReadings, meterParent, null, byForce: true);
						return;
					}
					// Each pass picks only requests that were built and are still flagged as
					// failed to send or receive.
					await resendAsync(hemeterReadings.meterRequests.Where((MeterRequest meterRequest) => !meterRequest.FailedToBuild && meterRequest.failedToSendOrReceive));
				}
			}
			else if (hemeterReadings.meterRequests.Exists((MeterRequest meterReq) => meterReq.AssociationExpired || meterReq.AssociationClosedForcably))
			{
				// In sync mode the machine re-associates instead of retrying; this branch does not
				// check whether the meter is alive.
				nextState = new MakingAssociationState(hemeterReadings, meterParent, byForce: true);
				return;
			}
			// A single request that was built and delivered is enough to move on to output;
			// requests that still fail keep their flags there.
			if (hemeterReadings.meterRequests.Exists((MeterRequest meterRequest) => !meterRequest.FailedToBuild && !meterRequest.failedToSendOrReceive))
			{
				nextState = new SettingOutputState(hemeterReadings, meterParent);
			}
			else if (base.asyncFlag && meterParent.isItaRegisterableMeter)
			{
				// When nothing got through and the meter can be registered, the request goes back
				// to the master with a data transfer error as the reason.
				nextState = new ChildrenHeMeterReadingState.RegisterAgainToMaster(hemeterReadings, null)
				{
					reasonOfReturningToMaster = new ReadingQuality(Contracts.Errors.DATA_TRANSFERING_ERROR, SystemIdentifierCode.HES)
				};
			}
			else
			{
				// This is the fallback when nothing was delivered; the meter reference is passed
				// as null.
				nextState = new DALRETEC.Atomic.Core.StateMachine.AllErrorServiceReportState(hemeterReadings, null);
			}
            DebugFileLogger fileLogger2 = new DebugFileLogger();
            fileLogger2.logFilePath = "aftersendingfailurestate";
            foreach (Contracts.Reading readingg in this.hemeterReadings.ameterReadings.Readings)
            {
                fileLogger2.writeEntry(readingg.ReadingId.ToString() +" "+hemeterReadings.debugSb?.ToString() +DateTime.Now.ToString());
            }
        }

        /// <summary>
        /// Makes the same decisions as stateProcessAsync, with blocking resends and no debug
        /// logging.
        /// </summary>
        protected override void stateProcess()
		{
			if (base.asyncFlag)
			{
				if (meterParent == null || !meterParent.isMeterAlive)
				{
					nextState = new FindOrMakeMeterFailureState(hemeterReadings);
					return;
				}
				byte maxRetryOpeningCounter = meterParent.MaxRetryCountAsync;
				for (int i = 1; i <= maxRetryOpeningCounter; i++)
				{
					if (meterParent == null || !meterParent.isMeterAlive)
					{
						nextState = new FindOrMakeMeterFailureState(hemeterReadings);
						return;
					}
					if (hemeterReadings.meterRequests.Exists((MeterRequest meterReq) => meterReq.AssociationExpired || meterReq.AssociationClosedForcably))
					{
						nextState = new MakingAssociationFailureState(hemeterReadings, meterParent, null, byForce: true);
						return;
					}
					resend(hemeterReadings.meterRequests.Where((MeterRequest meterRequest) => !meterRequest.FailedToBuild && meterRequest.failedToSendOrReceive));
				}
			}
			else if (hemeterReadings.meterRequests.Exists((MeterRequest meterReq) => meterReq.AssociationExpired || meterReq.AssociationClosedForcably))
			{
				nextState = new MakingAssociationState(hemeterReadings, meterParent, byForce: true);
				return;
			}
			if (hemeterReadings.meterRequests.Exists((MeterRequest meterRequest) => !meterRequest.FailedToBuild && !meterRequest.failedToSendOrReceive))
			{
				nextState = new SettingOutputState(hemeterReadings, meterParent);
			}
			else if (base.asyncFlag && meterParent.isItaRegisterableMeter)
			{
				nextState = new ChildrenHeMeterReadingState.RegisterAgainToMaster(hemeterReadings, null)
				{
					reasonOfReturningToMaster = new ReadingQuality(Contracts.Errors.DATA_TRANSFERING_ERROR, SystemIdentifierCode.HES)
				};
			}
			else
			{
				nextState = new AllErrorServiceReportState(hemeterReadings, null);
			}
		}
		public async Task resendAsync(IEnumerable<MeterRequest> failedRequests)
		{
			ChildrenHeMeterReadingState.SendingState.Sender sender = new ChildrenHeMeterReadingState.SendingState.Sender(this);
			foreach (MeterRequest meterRequest in failedRequests)
			{
				// The failed flag and earlier reading qualities are cleared before the attempt, so
				// the checks after the loop see only the state this attempt leaves.
				meterRequest.failedToSendOrReceive = false;
				foreach (Reading reading in meterRequest.Readings)
				{
					reading.LatestReadingQualities = null;
				}
				// A request is sent only if yieldInvokeId succeeds for this meter. Otherwise its
				// readings get METER_NO_INVOKE_ID_ERROR, after its flag has already been cleared.
				if (meterRequest.yieldInvokeId(meterParent))
				{
					await sender.SendAsync(meterRequest);
				}
				else
				{
					readingsError(meterRequest.Readings, new ReadingQuality(Contracts.Errors.METER_NO_INVOKE_ID_ERROR, SystemIdentifierCode.RF));
				}
			}
		}

        /// <summary>
        /// Blocking counterpart of resendAsync, with the same order of steps.
        /// </summary>
        public void resend(IEnumerable<MeterRequest> failedRequests)
		{
			ChildrenHeMeterReadingState.SendingState.Sender sender = new ChildrenHeMeterReadingState.SendingState.Sender(this);
			foreach (MeterRequest meterRequest in failedRequests)
			{
				meterRequest.failedToSendOrReceive = false;
				foreach (Reading reading in meterRequest.Readings)
				{
					reading.LatestReadingQualities = null;
				}
				if (meterRequest.yieldInvokeId(meterParent))
				{
					sender.Send(meterRequest);
				}
				else
				{
					readingsError(meterRequest.Readings, new ReadingQuality(Contracts.Errors.METER_NO_INVOKE_ID_ERROR, SystemIdentifierCode.RF));
				}
			}
		}
    }
}
