/*
 * An exception handler for the unknown-protocol states that ends the state chain. It builds one
 * error text from the state tag, the recorded trail of states, the meter name, and the exception
 * message and stack trace. It writes that text to a debug file named after the state. It marks
 * every reading of the machine with an error quality, then clears nextState so
 * UnknownStateMachine.processAsync moves to null.
 */
using Contracts;
using DALRETEC.Atomic.Common.Logger;
using System;
using DALRETEC.Atomic.Core.UnknownStateMachine.States;

namespace DALRETEC.Atomic.Core.UnknownStateMachine.Components
{
    public class LogToFileUnknownState : IExceptionlogger
    {
        private UnknownState heMeterReadingsState;

        public LogToFileUnknownState(UnknownState heMeterReadingsState)
        {
            this.heMeterReadingsState = heMeterReadingsState;
        }

        public void log(Exception exception)
        {
            var errorText = "Exception in state " +
                heMeterReadingsState.STATE_TAG +
                " **all states: " + heMeterReadingsState.UnknownStateMachine.debugSb.ToString() +
                " #for meter: " + heMeterReadingsState.UnknownStateMachine.ameterReadings.Meter.Name +
                " *Exception message: " + exception.Message +
                " *StackTrace: " + exception.StackTrace;

            var errorReadingQuality = new ReadingQuality(new Error(errorText), SystemIdentifierCode.GSDinternalProcess);

            var deubgFileLogger = new DebugFileLogger();
            deubgFileLogger.logFilePath = heMeterReadingsState.STATE_TAG;
            deubgFileLogger.writeEntry("\r\n " + errorText);


            // The error entries go into this state's readyErrors; because nextState is cleared
            // below, gatherErrors does not hand them on to another state.
            heMeterReadingsState.readingsError(heMeterReadingsState.UnknownStateMachine.ameterReadings.Readings, errorReadingQuality);
            // With nextState null, the machine's state becomes null after this step, so no further
            // state runs for these readings.
            heMeterReadingsState.nextState = null;

        }
    }
}
