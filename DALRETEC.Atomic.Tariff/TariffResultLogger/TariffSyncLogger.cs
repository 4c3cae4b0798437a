/*
 * Logger for sync tariff runs that records into one TariffResultDetail owned by the caller, which
 * returns it once the meter's task ends. The quality-list overload derives success and a joined
 * comment string as the async logger does, then forwards to the boolean overload.
 */
using Contracts;
using DALRETEC.Atomic.Common;
using Hes.Models;
using System.Collections.Generic;
using System.Text;

namespace DALRETEC.Atomic.Tariff.TariffResultLogger
{
    public class TariffSyncLogger : ITariffLogger
    {
        public TariffResultDetail TariffResultDetail { get; set; }

        public TariffSyncLogger(TariffResultDetail tariffResultDetail)
        {
            this.TariffResultDetail = tariffResultDetail;
        }

        public void log(List<ReadingQuality> readingQualities, string additionalMessage)
        {
            if (readingQualities != null)
            {
                bool success = ResultChecker.SingleCheckSuccess(readingQualities);
                StringBuilder stringBuilder = new StringBuilder();
                foreach (ReadingQuality reading in readingQualities)
                {
                    stringBuilder.Append(reading.Comment?.ToString() + " ");
                }
                if (stringBuilder.Length > 0)
                {
                    stringBuilder.Remove(stringBuilder.Length - 1, 1);
                }
                log(success, additionalMessage + " , " + stringBuilder.ToString());
            }
        }

        public void log(bool success, string additionalMessage)
        {
            // Each call overwrites the flag, so the last call decides the recorded outcome.
            this.TariffResultDetail.IsSuccessful = success;
            if (this.TariffResultDetail.Message == null)
            {
                this.TariffResultDetail.Message = new Error(additionalMessage);
            }
            else
            {
                // Messages are joined with no separator added, e.g. " A Failed" followed by " B"
                // gives " A Failed B".
                this.TariffResultDetail.Message.errorString += additionalMessage;
            }


        }
    }
}
