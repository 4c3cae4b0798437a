/*
 * Decides whether a reading succeeded by inspecting the ReadingQuality records attached to it,
 * such as those ErrorService appends. A record only counts when its Source is one of the
 * device-answer identifiers and its comment's errorString, compared in upper case, names the
 * outcome.
 */
using Contracts;
using System;
using System.Collections.Generic;

namespace DALRETEC.Atomic.Common
{
    public class ResultChecker
    {
        /// <summary>
        /// Values are matched by name against the upper-cased errorString, so Temporary_failure
        /// requires the text TEMPORARY_FAILURE with its underscore; Null means the last record
        /// matched none of the three names or did not come from a device.
        /// </summary>
        public enum ReadingQualityResults
        {
            Success, Other_reason, Temporary_failure, Null,
        }
        /// <summary>
        /// A device's answer: the reading system's for a DLMS meter; eHes or SolrifenVee, as the MQTT
        /// models tag it, for a SOLRIFEN one.
        /// </summary>
        static bool fromDevice(ReadingQuality q) => q.Source == SystemIdentifierCode.ReadingSystem || q.Source == SystemIdentifierCode.eHes || q.Source == SystemIdentifierCode.SolrifenVee;
        /// <summary>
        /// No quality records counts as success; otherwise only the last one decides, and it must
        /// come from the device's answer with comment SUCCESS in any case.
        /// </summary>
        public static bool SingleCheckSuccess(Reading reading)
        {
            // Any exception, such as a null reading, a null Comment or a null errorString, makes
            // the check report false rather than propagate.
            try
            {
                if (reading.LatestReadingQualities == null || reading.LatestReadingQualities.Count == 0)
                    return true;

                int lastReadingQuality = reading.LatestReadingQualities.Count;
                if (fromDevice(reading.LatestReadingQualities[lastReadingQuality - 1])
                && reading.LatestReadingQualities[lastReadingQuality - 1].Comment.errorString.ToUpper() == "SUCCESS")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Unlike the Reading overload, this one accepts only a list of exactly one record: an
        /// empty list counts as success, two or more records give false even if all succeeded, and
        /// a null list ends in the catch as false.
        /// </summary>
        public static bool SingleCheckSuccess(List<ReadingQuality> readingQualities)
        {
            try
            {
                if (readingQualities.Count == 0)
                    return true;

                if (readingQualities.Count != 1)
                    return false;

                if (fromDevice(readingQualities[0])
                && readingQualities[0].Comment.errorString.ToUpper() == "SUCCESS")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }
        public static ReadingQualityResults SinglecheckResult(Reading reading)
        {
            // There is no guard here: an empty list gives index -1 and throws
            // ArgumentOutOfRangeException, and a null list or null Comment throws
            // NullReferenceException to the caller.
            int lastReadingQuality = reading.LatestReadingQualities.Count;
            if (fromDevice(reading.LatestReadingQualities[lastReadingQuality - 1])
            && reading.LatestReadingQualities[lastReadingQuality - 1].Comment.errorString.ToUpper() == ReadingQualityResults.Success.ToString().ToUpper())
            {
                return ReadingQualityResults.Success;
            }
            else if (fromDevice(reading.LatestReadingQualities[lastReadingQuality - 1])
            && reading.LatestReadingQualities[lastReadingQuality - 1].Comment.errorString.ToUpper() == ReadingQualityResults.Other_reason.ToString().ToUpper())
            {
                return ReadingQualityResults.Other_reason;
            }
            else if (fromDevice(reading.LatestReadingQualities[lastReadingQuality - 1])
            && reading.LatestReadingQualities[lastReadingQuality - 1].Comment.errorString.ToUpper() == ReadingQualityResults.Temporary_failure.ToString().ToUpper())
            {
                return ReadingQualityResults.Temporary_failure;
            }
            else
            {
                return ReadingQualityResults.Null;
            }
        }
    }
}
