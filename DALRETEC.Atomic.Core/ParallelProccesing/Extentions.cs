/*
 * Runs a loop body over an integer range on dedicated threads, one per logical processor. It waits
 * for all of them before returning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace DALRETEC.Atomic.Core.ParallelProccesing
{
    class Extentions
    {
        public static void MyParallelFor(int inclusiveLowerBound, int exclusiveUpperBound, Action<int> body)
        {
            // Each thread gets range / ProcessorCount indices, and the last thread also takes the
            // remainder. For example, 0 to 10 on 4 processors gives [0,2), [2,4), [4,6) and
            // [6,10).
            int range = exclusiveUpperBound - inclusiveLowerBound;

            int numProcs = Environment.ProcessorCount;
            // When the range is smaller than the processor count, range_size is 0. Every thread
            // but the last then gets an empty span, and the last one runs the whole range.
            int range_size = range / numProcs;

            List<Thread> threads = new List<Thread>(numProcs);
            for (int p = 0; p < numProcs; p++)
            {
                // start and end are declared inside the loop, so each lambda captures its own pair
                // rather than the final values.
                int start = p * range_size + inclusiveLowerBound;
                int end = (p == numProcs - 1) ? exclusiveUpperBound : start + range_size;

                threads.Add(new Thread(() =>
                {
                    for (int i = start; i < end; i++) body(i);
                }));
            }
            // All threads are started before any Join, so they run together, and the method blocks
            // until every body call has returned.
            foreach (var thread in threads) thread.Start();
            foreach (var thread in threads) thread.Join();
        }
    }
}
