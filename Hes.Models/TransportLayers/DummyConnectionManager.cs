/*
 * Serves reads from a byte list given at construction, so it works without a real link. Sends are
 * not supported and throw NotImplementedException. The async reads return already completed tasks
 * that wrap the same pops as the sync reads.
 */
using DALRETEC.Atomic.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Hes.Models.TransportLayers
{
    public class DummyConnectionManager : IConnectionManager
    {
        public List<byte> bytes { get; set; }
        /// <summary>
        /// Built once from the constructor's list; reassigning bytes afterwards changes only the
        /// length the parameterless reads ask for, not what the buffer holds.
        /// </summary>
        ByteBuffer buff;
        public DummyConnectionManager(List<byte> bytes)
        {
            this.bytes = bytes;
            buff = new ByteBuffer(bytes);
        }

        /// <summary>
        /// Requests bytes.Count bytes, the whole length of the current list.
        /// </summary>
        public override MemoryStream ReadBytes()
        {
            return new System.IO.MemoryStream(buff.popBytes(this.bytes.Count).ToArray());
        }

        public override MemoryStream ReadBytes(int len)
        {
            return new System.IO.MemoryStream(buff.popBytes(len).ToArray());
        }

        public override void SendBytes(List<byte> bytes)
        {
            throw new NotImplementedException();
        }
        public override ConnectionTypes getConnectionType()
        {
            return ConnectionTypes.DummyConnection;
        }

        public override Task SendBytesAsync(List<byte> bytes)
        {
            throw new NotImplementedException();
        }

        public override Task<MemoryStream> ReadBytesAsync(int len)
        {
            return Task.FromResult(new System.IO.MemoryStream(buff.popBytes(len).ToArray()));
        }

        public override Task<MemoryStream> ReadBytesAsync()
        {
            return Task.FromResult(new System.IO.MemoryStream(buff.popBytes(this.bytes.Count).ToArray()));
        }
    }
}
