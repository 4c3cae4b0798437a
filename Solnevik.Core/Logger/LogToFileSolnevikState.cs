/*
 * Writes an exception raised in a Solnevik state to a debug file, then resets that state's
 * successor. The entry combines the state tag, the state machine's accumulated debug text, the
 * meter name, the exception message and the stack trace. The state tag also serves as the log file
 * path, so each state type gets its own file.
 */
using Contracts;
using DALRETEC.Atomic.Common.Logger;
using Hes.Models;
using System;
namespace Solnevik.Core.Logger
{
    public class LogToFileSolnevikState : IExceptionlogger
    {
        private SolnevikState heMeterReadingsState;
        public LogToFileSolnevikState(SolnevikState heMeterReadingsState)
        {
            this.heMeterReadingsState = heMeterReadingsState;
        }
        public void log(Exception exception)
        {
            string exceptionMessage = "Exception in state " + heMeterReadingsState.STATE_TAG + " **all states: "
                              + heMeterReadingsState.solnevikStateMachine.debugSb.ToString() + " #for meter: "
                              + heMeterReadingsState.solnevikStateMachine.aMeterReadings.Meter.Name + " *Exception message: " + exception.Message
                              + " *StackTrace: " + exception.StackTrace;
          Contracts. ReadingQuality quality = new ReadingQuality( new  Error(exceptionMessage), SystemIdentifierCode.SOLNEVIK_SERVICE);

            new DebugFileLogger()
            {
                logFilePath = heMeterReadingsState.STATE_TAG
            }.writeEntry("\r\n "+ exceptionMessage);

            // nextState is cleared before initializeNextState, so that call runs with no successor
            // rather than one the failing state had already chosen.
            heMeterReadingsState.nextState = null;
            heMeterReadingsState.initializeNextState();
        }
    }
}
