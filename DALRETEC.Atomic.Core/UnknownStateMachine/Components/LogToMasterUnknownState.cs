/*
 * An exception handler for the unknown-protocol states that reports to the master service and
 * keeps the chain going. It builds the same error text as the file logger without the stack trace,
 * then sends the text and the stack trace separately through MasterServices.CreateErrorLog. It
 * then routes to UnknownAllErrorsState, which marks the readings with that error.
 */
using Contracts;
using DALRETEC.Atomic.Common.Logger;
using DALRETEC.Atomic.Common.ServiceClients;
using System;
using DALRETEC.Atomic.Core.UnknownStateMachine.States;

namespace DALRETEC.Atomic.Core.UnknownStateMachine.Components
{
    public class LogToMasterUnknownState : IExceptionlogger
    {
        private UnknownState heMeterReadingsState;

        public LogToMasterUnknownState(UnknownState heMeterReadingsState)
        {
            this.heMeterReadingsState = heMeterReadingsState;
        }

        public void log(Exception exception)
        {
            var errorText = "Exception in state " +
                heMeterReadingsState.STATE_TAG +
                " **all states: " + heMeterReadingsState.UnknownStateMachine.debugSb.ToString() +
                " #for meter: " + heMeterReadingsState.UnknownStateMachine.ameterReadings.Meter.Name +
                " *Exception message: " + exception.Message;

            var errorReadingQuality = new ReadingQuality(new Error(errorText), SystemIdentifierCode.GSDinternalProcess);


            var masterService = new MasterServices();
            masterService.MasterService.CreateErrorLog("\r\n " + errorText, exception.StackTrace);

            // initializeNextState is skipped when processAsync catches an exception, so the
            // machine and asyncFlag are copied here by hand. The current state's tag is not added
            // to the trail on this path.
            heMeterReadingsState.nextState = new UnknownAllErrorsState(errorReadingQuality)
            {
                UnknownStateMachine = heMeterReadingsState.UnknownStateMachine,
                asyncFlag = heMeterReadingsState.asyncFlag
            };


        }
    }
}
