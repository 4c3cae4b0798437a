/*
 * Receives progress results for each meter, flagged when the whole transfer has finished.
 */
using Contracts;


namespace DALRETEC.Atomic.ImageTransfer.ResultLogger
{
    public interface ILoggerImageTransferResults
    {
        void log(Meter meter, ProgressiveResult progressiveResult, bool totallyFinished);
    }
}
