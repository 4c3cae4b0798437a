/*
 * Both methods read a radio packet in the same order: they receive the raw bytes, split off the
 * header for logging, and then parse the rest as an APDU bound to this meter. The synchronous
 * method differs only in receiving with receiveStream and blocking on read_APDU.
 */
using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Core.Command;
using DALRETEC.Atomic.Core.CosemApdus;
using DALRETEC.Atomic.Core.HeadEndModels.Meter;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.WrapperBasedChildren
{
    /// <summary>
    /// Radio wrapper. The first 8 received bytes are a header that is logged separately and
    /// stripped before the APDU is parsed.
    /// </summary>
    public class RFWrapperBased : WrapperBased
    {
        public RFWrapperBased(DlmsCosemMeter meter) : base(meter) { }
        public override APDU GetPacket()
        {
            try
            {
                MemoryStream stream = new MemoryStream();
                CommandReader cmdReader = new CommandReader(stream);
                // This replaces the stream created above, so only the received stream is read.
                stream = this.receiveStream();
                var buf = new ByteBuffer(stream.ToArray().ToList());
                // popBytes takes the header off the front of buf, so the second log argument is
                // the payload alone; for example, 20 received bytes log as an 8-byte header and a
                // 12-byte body.
                logReceiving(new ByteBuffer(buf.popBytes(8)).ToString(), buf.ToString());
                // A new stream over the remaining bytes starts at position 0, so the new reader
                // begins at the first payload byte.
                stream = new MemoryStream(buf.bytes.ToArray());
                cmdReader = new CommandReader(stream);
                var packet = cmdReader.read_APDU(this._meter).Result;
                return packet;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public override async Task<APDU> GetPacketAsync()
        {
            try
            {
                MemoryStream stream = new MemoryStream();
                CommandReader cmdReader = new CommandReader(stream);
                stream = await this.receiveStreamAsync();
                var buf = new ByteBuffer(stream.ToArray().ToList());
                logReceiving(new ByteBuffer(buf.popBytes(8)).ToString(), buf.ToString());
                stream = new MemoryStream(buf.bytes.ToArray());
                cmdReader = new CommandReader(stream);
                // Awaiting lets a parse failure reach the caller as itself rather than wrapped.
                var packet = await cmdReader.read_APDU(this._meter);
                return packet;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
