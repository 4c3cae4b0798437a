/*
 * Sends every built meter request to a live meter and routes the machine by the outcome. Requests
 * flagged FailedToBuild are skipped; the rest are sent one at a time through a single Sender, each
 * after an invoke ID is obtained. If any request ends flagged failedToSendOrReceive, the machine
 * moves to SendingFailureState, otherwise to SettingOutputState. Only the async version writes
 * before and after debug logs of the reading IDs with debugSb.
 */
using DALRETEC.Atomic.Core.CosemApdus;
using DALRETEC.Atomic.Common.Logger;
using Hes.Models;
using System;
using System.Threading.Tasks;
using DALRETEC.Atomic.Core.HeadEndModels;
using DALRETEC.Atomic.Core.HeadEndModels.Meter;
using DALRETEC.Atomic.Core;
using static Contracts.Enums;
using Contracts;

namespace DALRETEC.Atomic.Core.StateMachine
{
    internal class SendingState : DlmsStateFoundMeter
	{
		public override string STATE_TAG
		{
			get
			{
				return "SendingState";
			}
		}

		public SendingState(DlmsStateMachine hemeterReadings, DlmsCosemMeter meterParent)
			: base(hemeterReadings, meterParent)
		{
		}

		protected  async override Task stateProcessAsync()
        {
           
            DebugFileLogger fileLogger = new DebugFileLogger();
            fileLogger.logFilePath = "beforesendstate";
            foreach (Contracts.Reading readingg in this.hemeterReadings.ameterReadings.Readings)
            {
                fileLogger.writeEntry(readingg.ReadingId.ToString() +" "+hemeterReadings.debugSb?.ToString()  +DateTime.Now.ToString());
            }
            // A missing or dead meter is not handled here; SendingFailureState decides what
            // follows.
            if (meterParent == null || !meterParent.isMeterAlive)
			{
				nextState = new SendingFailureState(hemeterReadings, meterParent);
				return;
			}
			ChildrenHeMeterReadingState.SendingState.Sender sender = new ChildrenHeMeterReadingState.SendingState.Sender(this);
			// Each send is awaited before the next one starts, so requests reach the meter in list
			// order.
			foreach (MeterRequest meterRequest in hemeterReadings.meterRequests) {

                if (!meterRequest.FailedToBuild)
				{
					// Without an invoke ID the request is not sent, and its readings are marked
					// with METER_NO_INVOKE_ID_ERROR instead.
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
			// Example: if one of three requests fails to send, the whole set goes to
			// SendingFailureState, which in async mode resends only the flagged requests.
			if (hemeterReadings.meterRequests.Exists(m => m.failedToSendOrReceive))
			{
				nextState = new SendingFailureState(hemeterReadings, meterParent);
			}
			else
			{
				nextState = new SettingOutputState(hemeterReadings, meterParent);
			}
            DebugFileLogger fileLogger2 = new DebugFileLogger();
            fileLogger2.logFilePath = "aftersendstate";
            foreach (Contracts.Reading readingg in this.hemeterReadings.ameterReadings.Readings)
            {
                fileLogger2.writeEntry(readingg.ReadingId.ToString()+" "+hemeterReadings.debugSb?.ToString() + DateTime.Now.ToString());
            }
        }

        /// <summary>
        /// Same flow as stateProcessAsync, with blocking sends and no debug logging.
        /// </summary>
        protected override void stateProcess()
		{
			if (meterParent == null || !meterParent.isMeterAlive)
			{
				nextState = new SendingFailureState(hemeterReadings, meterParent);
				return;
			}
			ChildrenHeMeterReadingState.SendingState.Sender sender = new ChildrenHeMeterReadingState.SendingState.Sender(this);
			foreach (MeterRequest meterRequest in hemeterReadings.meterRequests)
			{
				if (!meterRequest.FailedToBuild)
				{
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
			if (hemeterReadings.meterRequests.Exists(m => m.failedToSendOrReceive))
			{
				nextState = new SendingFailureState(hemeterReadings, meterParent);
			}
			else
			{
				nextState = new SettingOutputState(hemeterReadings, meterParent);
			}
		}
    }
}
