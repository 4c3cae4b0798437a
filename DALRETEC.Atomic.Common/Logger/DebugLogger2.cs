/*
 * Lazily created singleton ILogger that sends each entry to Debug.WriteLine. writeEntry locks on
 * the instance, which it fetches through the getter that also takes SyncRoot, so entries are
 * written one at a time.
 */
using System;
using System.Diagnostics;

namespace DALRETEC.Atomic.Common.Logger
{
    public class DebugLogger2 : ILogger
    {
        public static DebugLogger2 instance
        {
            get { lock (SyncRoot) { if (_instance == null) _instance = new DebugLogger2(); return _instance; } }
        }

        private static DebugLogger2 _instance;

        private static readonly object SyncRoot = new Object();

        private DebugLogger2() { }

        public void writeEntry(string s)
        {
            lock (instance)
            {
                Debug.WriteLine(s);
            }
        }
    }

}
