/*
 * Contract for recording a tariff outcome as reading qualities or a success flag, with a message.
 */
using System.Collections.Generic;
using Contracts;
namespace DALRETEC.Atomic.Tariff.TariffResultLogger
{
    public interface ITariffLogger
    {
        void log(List<ReadingQuality> readingQualities ,string additionalMessage);
        void log(bool success, string additionalMessage);
    }
}
