/*
 * Keeps a single static HELogger. getLogger returns null until CreateLogger runs, and each
 * CreateLogger call replaces the previous logger.
 */
using System;

namespace DALRETEC.Atomic.Core.LoggingManagement
{
    public class LogManager
    {
        private static HELogger _logger; 
        public static void CreateLogger(Action<string> a) { _logger = new HELogger(a); }
        public static HELogger getLogger { get { return _logger; } }
    }
}
