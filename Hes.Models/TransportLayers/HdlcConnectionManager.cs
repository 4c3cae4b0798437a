/*
 * Declares an HDLC transport that wraps another IConnectionManager, but every send and read throws
 * NotImplementedException; only getConnectionType answers, and it returns Hdlc.
 */
using DALRETEC.Atomic.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Hes.Models.TransportLayers
{
    public class HdlcConnectionManager : IConnectionManager
    {
        /// <summary>
        /// The constructor stores the wrapped transport, but no member here uses it.
        /// </summary>
        private IConnectionManager connectionManager;
        public HdlcConnectionManager(IConnectionManager connectionManager)
        {
            this.connectionManager = connectionManager;
        }

        public override IConnectionManager.ConnectionTypes getConnectionType()
        {
            return ConnectionTypes.Hdlc;
        }

        /// <summary>
        /// Every send or read on this type, sync or async, throws NotImplementedException; the
        /// async ones throw at the call itself instead of returning a faulted task.
        /// </summary>
        public override void SendBytes(List<byte> bytes)
        {
            throw new NotImplementedException();
        }

        public override MemoryStream ReadBytes(int len)
        {
            throw new NotImplementedException();
        }

        public override MemoryStream ReadBytes()
        {
            throw new NotImplementedException();
        }

        public override Task SendBytesAsync(List<byte> bytes)
        {
            throw new NotImplementedException();
        }

        public override Task<MemoryStream> ReadBytesAsync(int len)
        {
            throw new NotImplementedException();
        }

        public override Task<MemoryStream> ReadBytesAsync()
        {
            throw new NotImplementedException();
        }
    }
}
