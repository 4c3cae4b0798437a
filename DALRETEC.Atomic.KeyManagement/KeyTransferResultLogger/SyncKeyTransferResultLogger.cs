/*
 * Writes a key transfer outcome straight onto the one KeyTransferResultDetail that the caller
 * passes to the constructor, so the caller can read the result after the flow returns. The
 * reading-quality overload builds the same comment report as the async logger, with a null list
 * logging nothing, and passes the result on to the flag overload.
 */
using Contracts;
using DALRETEC.Atomic.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DALRETEC.Atomic.KeyManagement.KeyTransferResultLogger
{
    public class SyncKeyTransferResultLogger : IKeyTransferLogger
    {
        public KeyTransferResultDetail keyTransferResultDetail { get; set; }

        public SyncKeyTransferResultLogger(KeyTransferResultDetail keyTransferResultDetail)
        {
            this.keyTransferResultDetail = keyTransferResultDetail;
        }

        public void log(List<ReadingQuality> readingQualities, String additionalMessage)
        {
            if (readingQualities != null)
            {
                Boolean success = ResultChecker.SingleCheckSuccess(readingQualities);
                StringBuilder errorReport = new StringBuilder();

                foreach (var L in readingQualities)
                {
                    errorReport.Append(L.Comment?.ToString()+" ");
                }
                if (errorReport.Length > 0)
                    errorReport.Remove(errorReport.Length - 1, 1);
                log(success, additionalMessage + " , " + errorReport.ToString());
            }
        }

        public void log(Boolean success, String additionalMessage)
        {
            // Each call overwrites the flag, so the last logged outcome decides it. Messages pile
            // up by plain concatenation with no separator, and a null Message simply becomes the
            // new text.
            keyTransferResultDetail.IsSuccessful = success;
            keyTransferResultDetail.Message += additionalMessage;
        }
    }
}
