/*
 * Turns the responses received for the meter requests into reading results, then hands over to the
 * final step of the run. Only requests holding a non-null Response are processed, each through
 * SetOutput with the current asyncFlag. Async runs then continue to SendBackExternalAsyncsResults
 * and sync runs to ReleaseAssociationState, whether or not any response was processed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Hes.Models;
using Newtonsoft.Json;
using DALRETEC.Atomic.Core.HeadEndModels.Meter;
using DALRETEC.Atomic.Core.HeadEndModels;
using DALRETEC.Atomic.Common.Logger;

namespace DALRETEC.Atomic.Core.StateMachine
{
    public class SettingOutputState : DlmsStateFoundMeter
	{
		public override string STATE_TAG
		{
			get
			{
				return "SettingOutputState";
			}
		}

		public SettingOutputState(DlmsStateMachine hemeterReadings, DlmsCosemMeter meterParent)
			: base(hemeterReadings, meterParent)
		{
        }

        protected async override Task stateProcessAsync()
        {
            DebugFileLogger fileLogger = new DebugFileLogger();
            fileLogger.logFilePath = "outputstate";
            foreach (Contracts.Reading readingg in this.hemeterReadings.ameterReadings.Readings)
            {
                fileLogger.writeEntry(readingg.ReadingId.ToString() +" "+hemeterReadings.debugSb?.ToString()  +DateTime.Now.ToString());
            }
            IEnumerable<MeterRequest> successResults = hemeterReadings.meterRequests.Where((MeterRequest meterReq) => meterReq.Response != null);
			// When there are no responses at all, the meter name and two checks over meterRequests
			// are appended to debugSb and written to a separate debug log; processing still goes
			// on.
			if (successResults.Count() == 0)
			{
                DebugFileLogger myDFL = new DebugFileLogger();
                myDFL.logFilePath = "valueAndReadingQuality";
                hemeterReadings.debugSb.AppendLine($"meter = {this.hemeterReadings.ameterReadings.Meter.Name}, (meterReq => meterReq.Response != null) = {this.hemeterReadings.meterRequests.Exists(meterReq => meterReq.Response != null)}, (this.hemeterReadings.meterRequests.Exists(meterRequest => !meterRequest.FailedToBuild && !meterRequest.failedToSendOrReceive)) ={this.hemeterReadings.meterRequests.Exists((MeterRequest meterRequest) => !meterRequest.FailedToBuild && !meterRequest.failedToSendOrReceive)} " );
                myDFL.writeEntry(hemeterReadings.debugSb.ToString());
            }
			foreach (MeterRequest request in successResults)
			{
				// A failure while setting one request's result is contained. Its readings get an
				// HES error holding the exception text and the response serialized as JSON, and
				// the remaining requests are still processed.
				try
				{
					new SetOutput(this, request, request.Response).SetResult(asyncFlag);
				}
				catch (Exception ex) {
                    readingsError(request.Readings, new Contracts.ReadingQuality(new Contracts.Error(ex.ToString()+(JsonConvert.SerializeObject(request.Response))), Contracts.SystemIdentifierCode.HES));
                }
			}
			if (asyncFlag)
			{
				nextState = new ChildrenHeMeterReadingState.SendBackExternalAsyncsResults(hemeterReadings, meterParent);
			}
			else
			{
				nextState = new ChildrenHeMeterReadingState.ReleaseAssociationState(hemeterReadings, meterParent);
			}
       

        }
    }
}
