/*
 * Exception handler for a DlmsState that writes a full diagnostic to a debug file and then stops
 * the machine. log builds one message from the state tag, the state history in debugSb, the meter
 * name, and the exception message and stack trace. It marks every reading with that message and
 * clears nextState.
 */
using Contracts;
using static Contracts.Enums;
using DALRETEC.Atomic.Common.Logger;
using DALRETEC.Atomic.Common.ServiceClients;
using DALRETEC.Atomic.Core.CosemApdus;
using DALRETEC.Atomic.Core.HeadEndModels;
using Hes.Models;
using System;

namespace DALRETEC.Atomic.Core.StateMachine.HeMeterReadingsStateComponents
{
    public class LogToFileDlmsState : IExceptionlogger
    {
        DlmsState heMeterReadingsState;
        public LogToFileDlmsState(DlmsState heMeterReadingsState)
        {
            this.heMeterReadingsState = heMeterReadingsState;
        }

        public void log(Exception exception)
        {
           
            string error = "Exception in state " + heMeterReadingsState.STATE_TAG + " **all states: " +
                heMeterReadingsState.hemeterReadings.debugSb.ToString() + " #for meter: " + heMeterReadingsState.hemeterReadings.ameterReadings.Meter.Name +
                " *Exception message: " + exception.Message + " *StackTrace: " + exception.StackTrace;
            ReadingQuality someError = new ReadingQuality(new Error(error), SystemIdentifierCode.EndPoint);
            
            DebugFileLogger debugLogger = new DebugFileLogger();
            // The state tag is used as the log file path, so each state's failures go to their own
            // file.
            debugLogger.logFilePath = heMeterReadingsState.STATE_TAG;
            debugLogger.writeEntry("\r\n "+error);

            heMeterReadingsState.readingsError(heMeterReadingsState.hemeterReadings.ameterReadings.Readings, someError);
            heMeterReadingsState.nextState = null;
        }
    }
}
