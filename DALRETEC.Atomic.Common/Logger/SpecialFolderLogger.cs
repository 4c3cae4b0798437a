/*
 * Lazily created singleton that appends readable blocks to files under
 * CommonApplicationData/Lanremex/directoryname. Each call builds the path and creates the
 * directory. Then, under the static lockLogger, it writes the message or exception details
 * followed by the date and a dashed separator line. The same lock guards instance creation and
 * file writes, so concurrent calls in this process do not interleave blocks. Unlike the ILogger
 * file loggers, exceptions from path building or I/O are not caught and reach the caller.
 */
using System;
using System.IO;

namespace DALRETEC.Atomic.Common.Logger
{
    public class SpecialFolderLogger
    {
        private static SpecialFolderLogger _Instance;

        public static SpecialFolderLogger Instance
        {
            get
            {
                lock (lockLogger)
                {
                    if (_Instance == null)
                    {
                        _Instance = new SpecialFolderLogger();
                    }
                }
                return _Instance;
            }
        }

        private static object lockLogger = new object();

        /// <summary>
        /// Path is CommonApplicationData/Lanremex/directoryname/fileName, and the directory is
        /// created on every call.
        /// </summary>
        public void log(string text, string directoryname, string fileName)
        {
            string commonPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Lanremex");
            string pathString = Path.Combine(commonPath, directoryname);
            Directory.CreateDirectory(pathString);
            string fullPath = Path.Combine(pathString, fileName);
            var now = DateTime.Now;
            lock (lockLogger)
            {
                // The date line has no trailing newline; the second append supplies it, giving
                // "Message :x", "Date :...", then the dashes on their own line.
                File.AppendAllText(fullPath, "Message :" + text + Environment.NewLine + "Date :" + now.ToString());
                File.AppendAllText(fullPath, Environment.NewLine + "-----------------------------------------------------------------------------" + Environment.NewLine);
            }
        }

        public void logException(string text, Exception ex, string directoryname, string fileName)
        {
            string commonPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Lanremex");
            string pathString = Path.Combine(commonPath, directoryname);
            Directory.CreateDirectory(pathString);
            string fullPath = Path.Combine(pathString, fileName);
            var now = DateTime.Now;
            lock (lockLogger)
            {
                // ex must be non-null because ex.Message dereferences it. StackTrace is null for
                // an exception that was never thrown.
                File.AppendAllText(fullPath, "User Message : " + text + Environment.NewLine + "ex Message :" + ex.Message + Environment.NewLine + "ex StackTrace :" + ex.StackTrace + Environment.NewLine + "Date :" + now.ToString());
                File.AppendAllText(fullPath, Environment.NewLine + "-----------------------------------------------------------------------------" + Environment.NewLine);
            }
        }
    }

}
