/*
 * Attaches a failure ReadingQuality record to one reading, or a separate record to each reading in
 * a list. Both methods stamp the record with the first IPv4 address held by the IpManipulations
 * singleton and set its readingId to the target reading's id. They then append it to that
 * reading's LatestReadingQualities, creating the list when it is null, so the record becomes the
 * last entry that ResultChecker inspects.
 */
using Contracts;
using DALRETEC.Atomic.Common.Logger;
using System.Collections.Generic;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Configuration;

namespace DALRETEC.Atomic.Common
{
    public class ErrorService
    {
        /// <summary>
        /// Puts the error to reading. (Explicator code)
        /// </summary>
        /// <param name="singleReading">The single reading.</param>
        /// <param name="readingQuality">The reading quality.</param>
        /// <returns>An updated reading object.</returns>
        public static ReadingQuality SetMeterReadingError(Reading singleReading, ReadingQuality readingQuality)
        {
            readingQuality.ReporterIp = IpManipulations.Instance.FirstIpAddress;

            // A null reading is replaced by a new local Reading, so the quality gets that object's
            // default ReadingId and the list it joins is never visible to the caller, who only
            // gets the quality back.
            if (singleReading == null)
            {
                singleReading = new Reading();
            }
            readingQuality.readingId = singleReading.ReadingId;
            if (singleReading.LatestReadingQualities == null)
            {
                singleReading.LatestReadingQualities = new List<ReadingQuality>();
            }

            singleReading.LatestReadingQualities.Add(readingQuality);

            return readingQuality;
        }
        /// <summary>
        /// Sets the meter readings error.
        /// </summary>
        /// <param name="Readings">The readings.</param>
        /// <param name="readingQuality"></param>
        /// <returns>An updated Reading object's list</returns>
        public static List<ReadingQuality> SetMeterReadingsError(List<Reading> Readings, ReadingQuality readingQuality)
        {
            readingQuality.ReporterIp = IpManipulations.Instance.FirstIpAddress;
            List<ReadingQuality> output = new List<ReadingQuality>();
            foreach (Reading singleReading in Readings)
            {
                // The template is stamped before the loop, so every clone starts from the same
                // reporter IP; each reading gets its own clone, so the readingId set next is not
                // shared between readings.
                ReadingQuality singleReadingReadingQuality = ((IPrototype<ReadingQuality>)readingQuality).Clone();
                // set reading id
                singleReadingReadingQuality.readingId = singleReading.ReadingId;
                output.Add(singleReadingReadingQuality);

                if (singleReading.LatestReadingQualities == null)
                {
                    singleReading.LatestReadingQualities = new List<ReadingQuality>();
                }
                if (singleReadingReadingQuality != null) singleReading.LatestReadingQualities.Add(singleReadingReadingQuality);
            }

            return output;
        }
    }
}
