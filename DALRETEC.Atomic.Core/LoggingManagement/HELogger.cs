/*
 * Wraps an optional string delegate. Log is a no-op when the logger was built with null.
 */
using System;

namespace DALRETEC.Atomic.Core.LoggingManagement
{
    public class HELogger
    {
        private Action<string> Logger { get;  set; }
        
        public HELogger(Action<string> l) { Logger = l; }

        public void Log(string s) { if (Logger != null) Logger.Invoke(s); }
    }
}
