/*
 * ILogger that writes each line as the local time, " -  " and the message through one open
 * StreamWriter, flushing after every line so entries reach the file at once. Writes lock a static
 * SyncRoot shared by all instances. Errors from opening or writing are swallowed.
 */
using System;
using System.IO;

namespace DALRETEC.Atomic.Common.Logger
{

    public class FileLogger2 : ILogger
    {
        public static FileLogger2 instance
        {
            get
            {
                lock (SyncRoot) { if (_instance == null) _instance = new FileLogger2(""); return _instance; }
            }
        }

        private static FileLogger2 _instance;

        private static readonly object SyncRoot = new object();

        private StreamWriter sw;

        /// <summary>
        /// Opens in append mode, so the file's existing content is kept.
        /// </summary>
        public FileLogger2(string filePath)
        {
            try
            {
                sw = new StreamWriter(filePath, true);
            }
            catch (Exception ex)
            { }
        }

        public void writeEntry(string s)
        {
            lock (SyncRoot)
            {
                try
                {
                    sw.WriteLine(DateTime.Now.ToString() + " -  " + s);
                    sw.Flush();
                }
                catch (Exception ex)
                { }
            }
        }
    }

}
