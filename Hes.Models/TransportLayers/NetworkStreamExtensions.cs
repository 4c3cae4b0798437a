using System;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Hes.Models.TransportLayers
{
    /// <summary>
    /// Async reads on NetworkStream ignore ReadTimeout, so this enforces it by waiting for data.
    /// </summary>
    public static class NetworkStreamExtensions
    {
        public static async Task<int> ReadAsyncWithTimeOut(this NetworkStream stream, byte[] buffer, int offset, int count)
        {
            if (stream.CanRead)
            {
                // A read is only started once data has come, so a timed-out call leaves no read
                // behind that would take the next bytes into its buffer (Mono does not cancel a
                // started read). With the default ReadTimeout of Infinite (-1) it reads at once.
                var waited = System.Diagnostics.Stopwatch.StartNew();
                while (stream.ReadTimeout != Timeout.Infinite && !stream.DataAvailable)
                {
                    if (waited.ElapsedMilliseconds >= stream.ReadTimeout)
                        return 0;
                    await Task.Delay(10);
                }
                return await stream.ReadAsync(buffer, offset, count);
            }
            // Returns 0 both on timeout and on an unreadable stream, which callers cannot tell
            // apart from end of stream.
            return 0;

        }
    }
}
