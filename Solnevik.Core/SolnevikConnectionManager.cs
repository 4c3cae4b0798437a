/*
 * Routes the meter's byte traffic through its connection manager and turns transport failures into
 * meter events. When a send or read fails, the exception text decides which hook runs. A
 * disconnect message calls onDisconnect, a time-out message calls onTimeOut, and any other message
 * calls neither. The exception is always rethrown.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Solnevik.Core
{
    public class SolnevikConnectionManager
    {
        public SolnevikMeter solnevikMeter;
        public virtual async Task SendBytes(List<byte> bytes)
        {
            try
            {
                await solnevikMeter.ConManager.SendBytesAsync(bytes);
            }
            catch (Exception exception)
            {
                // The disconnect check comes first, so a message containing both phrases triggers
                // only onDisconnect.
                if (exception.Message.Contains("Meter has been Disconnected"))
                {
                    solnevikMeter.onDisconnect();
                }
                else if (exception.Message.Contains("Time Out"))
                {
                    solnevikMeter.onTimeOut();
                }

                // A bare throw keeps the original stack trace for the caller.
                throw;
            }
        }
        public virtual async Task<byte[]> ReadBytes(int len)
        {
            try
            {
                return (await solnevikMeter.ConManager.ReadBytesAsync(len)).ToArray();
            }
            catch (Exception exception)
            {
                if (exception.Message.Contains("Meter has been Disconnected"))
                {
                    solnevikMeter.onDisconnect();
                }
                else if (exception.Message.Contains("Time Out"))
                {
                    solnevikMeter.onTimeOut();
                }

                throw;
            }
        }

        public SolnevikConnectionManager(SolnevikMeter solnevikMeter)
        {
            this.solnevikMeter = solnevikMeter;
        }
    }
}
