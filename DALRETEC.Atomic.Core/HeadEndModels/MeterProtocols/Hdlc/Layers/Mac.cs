using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.Hdlc.Layers.MacClasses;
using System;
using System.Collections.Generic;

namespace DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.Hdlc.Layers
{
    /// <summary>
    /// Adds the frame format byte and flags around a pdu. The buffer takes the caller's list, so
    /// that list is changed in place.
    /// </summary>
    public class Mac
    {
        ByteBuffer buffer;
        public Mac()
        {
            buffer = new ByteBuffer();
        }
        public List<byte> addHeaderTrailers(List<byte> pdu)
        {
            buffer.bytes = pdu;
            new FrameFormat(buffer).addHeader();
            // One flag opens the frame and one closes it.
            new Flag(buffer).addFlag(ByteBuffer.BeginEnd.Begin);
            new Flag(buffer).addFlag(ByteBuffer.BeginEnd.end);
            return buffer.bytes;
        }
        public List<byte> removeHeaderTrailers(List<byte> MacPacket)
        {
            try
            {
                buffer.bytes = MacPacket;
                // Takes off what addHeaderTrailers put on: the opening flag, the frame format byte
                // and the closing flag.
                new Flag(buffer).removeFlag();
                buffer.popUInt8();
                new Flag(buffer).controlFlag(buffer.popUInt8(buffer.bytes.Count - 1));
                return buffer.bytes;
            }
            catch (Exception ex)
            {
                throw;
            }
        }


    }
}
