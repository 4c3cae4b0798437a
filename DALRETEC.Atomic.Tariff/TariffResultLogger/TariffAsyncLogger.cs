/*
 * Logger for async tariff runs. Every boolean log call appends a new TariffResultDetail, tagged
 * with the request ID and the meter's tracking code, to a shared list on the ClientsRequestManager
 * singleton. The reading-quality overload turns a list of qualities into one success flag and one
 * message and forwards them to the boolean overload.
 */
using Contracts;
using DALRETEC.Atomic.Common;
using Hes.Models;
using System;
using System.Collections.Generic;
using System.Text;

namespace DALRETEC.Atomic.Tariff.TariffResultLogger
{
    public class TariffAsyncLogger : ITariffLogger
    {
        public Guid RequestId { get; set; }
        public Meter meter { get; set; }
        public TariffAsyncLogger(Meter meter, Guid requestId)
        {

          RequestId= requestId;
            this.meter = meter;
        }

        public void log(List<ReadingQuality> readingQualities, string additionalMessage)
        {


            try
            {
                // A null list logs nothing at all.
                if (readingQualities != null)
                {
                    bool success = ResultChecker.SingleCheckSuccess(readingQualities);
                    StringBuilder stringBuilder = new StringBuilder();
                    foreach (ReadingQuality reading in readingQualities)
                    {
                        // Comments are joined with single spaces and the trailing space is cut,
                        // e.g. comments "A" and "B" with message "X" give "X , A B"; a null
                        // Comment adds only a space.
                        stringBuilder.Append(reading.Comment?.ToString() + " ");
                    }
                    if (stringBuilder.Length > 0)
                    {
                        stringBuilder.Remove(stringBuilder.Length - 1, 1);
                    }
                    log(success, additionalMessage + " , " + stringBuilder.ToString());
                }

            }
            catch (Exception e)
            {

                throw;
            }


        }
        public void log(bool success, string additionalMessage)
        {
            try
            {


                // Meter tasks run at the same time and all append to the same list, so the add
                // happens under the manager's tariff lock.
                lock (ClientsRequestManager.Instance.lockTariffClientsManager)
                {
                    ClientsRequestManager.Instance.readyTariffResultDetails.Add(
                         new TariffResultDetail() { RequestId = this.RequestId, Message = new Error(additionalMessage), IsSuccessful = success, MeterTrackingCode = meter.MeterTrackingCode }
                 );
                }

            }
            catch (Exception e)
            {

                throw;
            }
        }
    }
}
