/*
 * Common contract for the string loggers here; each implementation decides where writeEntry sends
 * its text.
 */
namespace DALRETEC.Atomic.Common.Logger
{
    public interface ILogger
    {
        void writeEntry(string s);

    }
}
