/*
 * Exception handler for a DlmsState that reports to the master service instead of a file. It
 * builds the same kind of diagnostic as the file logger, using exception.ToString in place of
 * message and stack trace. It then marks all readings with it and hands over to
 * AllErrorServiceReportState instead of stopping.
 */
using Contracts;
using DALRETEC.Atomic.Common.Logger;
using DALRETEC.Atomic.Common.ServiceClients;
using System;

namespace DALRETEC.Atomic.Core.StateMachine.HeMeterReadingsStateComponents
{
    public class LogToMasterDlmsState : IExceptionlogger
    {
        DlmsState heMeterReadingsState;
        public LogToMasterDlmsState(DlmsState heMeterReadingsState)
        {
            this.heMeterReadingsState = heMeterReadingsState;
        }

        public void log(Exception exception)
        {

            string error = "Exception in state " + heMeterReadingsState.STATE_TAG + " **all states: " +
                heMeterReadingsState.hemeterReadings.debugSb.ToString() + " #for meter: " + heMeterReadingsState.hemeterReadings.ameterReadings.Meter.Name +
                " *Exception message: " + exception.ToString();
            ReadingQuality someError = new ReadingQuality(new Error(error), SystemIdentifierCode.EndPoint);
            
            MasterServices masterServices = new MasterServices();
            masterServices.MasterService.CreateErrorLog("\r\n " + error, exception.StackTrace);


            heMeterReadingsState.readingsError(heMeterReadingsState.hemeterReadings.ameterReadings.Readings, someError);
            // Unlike the file logger, the machine goes on, so the report state runs next with the
            // marked readings.
            heMeterReadingsState.nextState = new AllErrorServiceReportState(heMeterReadingsState.hemeterReadings, null);
        }
    }
}
