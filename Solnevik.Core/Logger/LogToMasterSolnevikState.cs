/*
 * Reports an exception raised in a Solnevik state to the master service's error log and then moves
 * the state machine into AllErrorsState. The message holds the state tag, the machine's debug
 * text, the meter name and the exception message. The stack trace is passed to CreateErrorLog as a
 * separate argument rather than appended to the text.
 */
using Contracts;
using DALRETEC.Atomic.Common.Logger;
using DALRETEC.Atomic.Common.ServiceClients;
using Hes.Models;
using Solnevik.Core.OnDemandStates;
using System;
namespace Solnevik.Core.Logger
{
    public class LogToMasterSolnevikState : IExceptionlogger
    {
        private SolnevikState heMeterReadingsState;
        public LogToMasterSolnevikState(SolnevikState heMeterReadingsState)
        {
            this.heMeterReadingsState = heMeterReadingsState;
        }
        public void log(Exception exception)
        {
            string exceptionMessage = "Exception in state " + heMeterReadingsState.STATE_TAG + " **all states: "
                              + heMeterReadingsState.solnevikStateMachine.debugSb.ToString() + " #for meter: "
                              + heMeterReadingsState.solnevikStateMachine.aMeterReadings.Meter.Name + " *Exception message: " + exception.Message;
            Contracts. ReadingQuality quality = new ReadingQuality( new  Error(exceptionMessage), SystemIdentifierCode.SOLNEVIK_SERVICE);

            var masterService = new MasterServices();
            masterService.MasterService.CreateErrorLog("\r\n "+ exceptionMessage, exception.StackTrace);
            // The quality wrapping the same message is handed to AllErrorsState and set as the
            // successor before initializeNextState is called.
            heMeterReadingsState.nextState = new AllErrorsState(quality);
            heMeterReadingsState.initializeNextState();
        }
    }
}
