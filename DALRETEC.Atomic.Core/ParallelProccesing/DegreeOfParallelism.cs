/*
 * Holds one shared, settable integer for a degree of parallelism; it is 0 until something assigns
 * it.
 */
namespace DALRETEC.Atomic.Core.ParallelProccesing
{
    public class DegreeOfParallelism
    {
        /// <summary>
        /// Created once when the type initialises. The private constructor means this is the only
        /// instance.
        /// </summary>
        public static DegreeOfParallelism Instance = new DegreeOfParallelism();
        private DegreeOfParallelism() { }
        public int Number { get; set; }
    }
}
