/*
 * Adds each key transfer outcome as a KeyTransferResultDetail to a list shared through the
 * ClientsRequestManager singleton, tagged with this logger's request id and the meter's tracking
 * code. The reading-quality overload works out a success flag with ResultChecker, joins the
 * qualities' comments into the message and then hands off to the boolean overload. Each call adds
 * its own entry, and nothing here removes entries from the list.
 */
using Contracts;
using DALRETEC.Atomic.Common;
using Hes.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DALRETEC.Atomic.KeyManagement.KeyTransferResultLogger
{
    public class AsyncKeyTransferResultLogger : IKeyTransferLogger
    {
        public Guid RequestId { get; set; }
        public Meter meter { get; set; }
        public AsyncKeyTransferResultLogger(Meter meter, Guid requestId)
        {
            this.RequestId = requestId;
            this.meter = meter;

        }
        public void log(List<ReadingQuality> readingQualities, String additionalMessage)
        {
            try
            {
                // A null list logs nothing at all, not even the additional message.
                if (readingQualities != null)
                {
                    Boolean success = ResultChecker.SingleCheckSuccess(readingQualities);
                    StringBuilder errorReport = new StringBuilder();

                    foreach (var L in readingQualities)
                    {
                        // A null Comment still adds its space, so comments "A" and null give "A
                        // ", and after the trim below this becomes "A ".
                        errorReport.Append(L.Comment?.ToString() + " ");
                    }
                    if (errorReport.Length > 0)
                        errorReport.Remove(errorReport.Length - 1, 1);
                    // The result has the form message + " , " + comments. For example, "
                    // Transfering The Key(s) " with comments "A" and "B" gives " Transfering The
                    // Key(s)  , A B".
                    log(success, additionalMessage + " , " + errorReport.ToString());
                }
            }
            catch (Exception ex)
            {
                throw;
            }

        }

        public void log(Boolean success, String additionalMessage)
        {
            try
            {
                // The shared list can be reached by other loggers at the same time, so every add
                // happens under the manager's lock object.
                lock (ClientsRequestManager.Instance.lockKeyTransferClientsManager)
                {
                    ClientsRequestManager.Instance.readyKeyTransferResultDetails.Add(new KeyTransferResultDetail()
                    {
                        RequestId = this.RequestId,
                        Message = additionalMessage,
                        IsSuccessful = success,
                        MeterTrackingCode = this.meter.MeterTrackingCode
                    });

                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
