/*
 * Eagerly created singleton ILogger that forwards each entry to every logger in its private list,
 * in list order.
 */
using System.Collections.Generic;

namespace DALRETEC.Atomic.Common.Logger
{
    public class CompositeLogger2 : ILogger
    {
        public static CompositeLogger2 instance
        {
            get { return _instance; }
        }

        private static CompositeLogger2 _instance = new CompositeLogger2();

        /// <summary>
        /// Starts empty in the private constructor, and writeEntry does nothing while it stays
        /// empty.
        /// </summary>
        private List<ILogger> loggers;

        private CompositeLogger2()
        {
            loggers = new List<ILogger>();
        }

        public void writeEntry(string s)
        {
            foreach (var logger in loggers)
            {
                logger.writeEntry(s);
            }
        }
    }

}
