/*
 * Contract for reporting how a key transfer step ended, either as a plain flag or worked out from
 * reading qualities, along with a message.
 */
using Contracts;
using System;
using System.Collections.Generic;

namespace DALRETEC.Atomic.KeyManagement.KeyTransferResultLogger
{
    public interface IKeyTransferLogger
    {
        void log(List<ReadingQuality> readingQualities, String additionalMessage);
        void log(Boolean success, String additionalMessage);
    }
}
