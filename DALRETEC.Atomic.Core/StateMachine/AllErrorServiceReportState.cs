/*
 * A step near the end of the DLMS meter reading state machine. It writes one line per reading to
 * the "allerrorstate" debug file, holding the reading id, the trail of visited states and the
 * current time. It then picks the next state from the async flag: results are sent back
 * asynchronously, or the association is released.
 */
using System;
using Contracts;
using static Contracts.Enums;
using DALRETEC.Atomic.Core.HeadEndModels.Meter;
using DALRETEC.Atomic.Core.StateMachine.ChildrenHeMeterReadingState;

namespace DALRETEC.Atomic.Core.StateMachine
{
  public class AllErrorServiceReportState : DlmsStateFoundMeter
  {
    public override string STATE_TAG
    {
      get { return "AllErrorServiceReportState"; }
    }

    public AllErrorServiceReportState(DlmsStateMachine hemeterReadings, DlmsCosemMeter meterParent = null) : base(hemeterReadings, meterParent)
    {

    }

    override protected async System.Threading.Tasks.Task stateProcessAsync()
    {

      var debugFileLogger = new Common.Logger.DebugFileLogger();
      debugFileLogger.logFilePath = "allerrorstate";

      foreach(var item in hemeterReadings.ameterReadings.Readings) {

        // If debugSb is null, the ?. yields null, and string concatenation treats that as empty,
        // so the line still gets written.
        debugFileLogger.writeEntry(item.ReadingId.ToString() +" "+ hemeterReadings.debugSb?.ToString() + DateTime.Now.ToString());

      }

      // asyncFlag is set on this state before processing and decides whether readings go back
      // through the async results path or the association is simply released.
      if (asyncFlag)
      {
        nextState = new SendBackExternalAsyncsResults(hemeterReadings, meterParent);
      }
      else
      {
        nextState = new ReleaseAssociationState(hemeterReadings, meterParent);
      }
    }

  }
}
