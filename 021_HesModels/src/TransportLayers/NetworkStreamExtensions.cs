using System;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Hes.Models.TransportLayers
{
    /// <summary>
    /// Async reads on NetworkStream ignore ReadTimeout, so this enforces it by racing a delay.
    /// </summary>
    public static class NetworkStreamExtensions
    {
        public static async Task<int> ReadAsyncWithTimeOut(this NetworkStream stream, byte[] buffer, int offset, int count)
        {
            if (stream.CanRead)
            {
                var readTask = stream.ReadAsync(buffer, offset, count);
                // With the default ReadTimeout of Infinite (-1) the delay never ends, so only the
                // read can finish.
                var result = await Task.WhenAny(readTask, Task.Delay(stream.ReadTimeout));

                // On timeout the read task is left running and still owns the buffer, so a later
                // read may race it.
                if (result == readTask)
                {                   
                    return await readTask;
                }
            }
            // Returns 0 both on timeout and on an unreadable stream, which callers cannot tell
            // apart from end of stream.
            return 0;

        }
    }
}
