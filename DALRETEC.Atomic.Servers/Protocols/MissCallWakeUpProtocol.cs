/*
 * Stores the server and the meter passed to its constructor; handleclient completes at once
 * without using either of them.
 */
using System;
using System.Threading.Tasks;
using Hes.Models;

namespace DALRETEC.Atomic.Servers.Protocols

{
    public class MissCallWakeUpProtocol : IProtocol
    {
        private BaseMeter meterParent;

        public MissCallWakeUpProtocol(Servers.IServer server,
            BaseMeter meterParent)
        {
            this.meterParent = meterParent;
            this.server = server;
        }

        public override async Task handleclient()
        {
            try
            {
            }
            catch (Exception e)
            {
            }
        }
    }
}
