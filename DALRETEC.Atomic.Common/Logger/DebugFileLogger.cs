/*
 * Lazily created singleton ILogger that appends timestamped lines to a text file under
 * CommonApplicationData/Lanremex/He. The instance getter and writeEntry lock the same static
 * SyncRoot, so writes from different threads do not interleave. Setting logFilePath takes a base
 * name, creates the directory and stores the full .txt path.
 */
using System;
using System.IO;

namespace DALRETEC.Atomic.Common.Logger
{
    public class DebugFileLogger : ILogger
    {
        private static DebugFileLogger _instance;

        private static readonly object SyncRoot = new object();

        public static DebugFileLogger instance
        {
            get
            {
                lock (SyncRoot)
                {
                    if (_instance == null)
                    {
                        _instance = new DebugFileLogger();

                    }
                    return _instance;
                }
            }
        }

        public void writeEntry(string s)
        {
            lock (SyncRoot)
            {
                try
                {
                    // On the first write the path is still empty, so it defaults to HeadEndLogs,
                    // which gives .../Lanremex/He/HeadEndLogs.txt.
                    if (string.IsNullOrEmpty(logFilePath))
                    {
                        logFilePath = "HeadEndLogs";
                    }
                    // The time is placed directly before the message with no separator, and any
                    // I/O error is swallowed.
                    File.AppendAllText(logFilePath, "Time: " + DateTime.Now.ToString() + s + "\r\n");
                }
                catch (Exception ex)
                { }
            }
        }

        private string fullPath = string.Empty;
        public string logFilePath
        {
            get
            {
                return fullPath;
            }
            // Get and set are not symmetric: setting "X" makes the getter return
            // .../Lanremex/He/X.txt.
            set
            {
                string commonPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Lanremex");
                string pathString = Path.Combine(commonPath, "He");
                Directory.CreateDirectory(pathString);
                fullPath = Path.Combine(pathString, $"{value}.txt");
            }
        }

        public DebugFileLogger()
        {
            try
            {
            }
            catch (Exception ex)
            { }
        }
    }

}
