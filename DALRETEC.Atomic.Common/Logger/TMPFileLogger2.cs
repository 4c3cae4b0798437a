/*
 * Same design as FileLogger2: one append-mode StreamWriter per instance, writes serialized on a
 * static SyncRoot shared by all instances, a flush after each line, and every error swallowed. The
 * only difference is the timestamp, which is cut to its first 20 characters.
 */
using System;
using System.IO;

namespace DALRETEC.Atomic.Common.Logger
{

    public class TMPFileLogger2 : ILogger
    {
        public static TMPFileLogger2 instance
        {
            get
            {
                lock (SyncRoot) { if (_instance == null) _instance = new TMPFileLogger2(""); return _instance; }
            }
        }

        private static TMPFileLogger2 _instance;

        private static readonly object SyncRoot = new object();

        private StreamWriter sw;

        public TMPFileLogger2(string filePath)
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
                    // The culture's timestamp is cut to at most 20 characters.
                    string ts = DateTime.Now.ToString();
                    // A 22-character stamp loses its last two characters, and a shorter one is
                    // kept whole, so Substring never goes out of range.
                    sw.WriteLine(ts.Substring(0, Math.Min(20, ts.Length)) + " -  " + s);
                    sw.Flush();
                }
                catch (Exception ex)
                { }
            }
        }
    }

}
