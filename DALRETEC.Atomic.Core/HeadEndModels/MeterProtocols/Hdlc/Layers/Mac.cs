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
                // Checks only a single flag byte taken by popUInt8.
                new Flag(buffer).removeFlag();
                return buffer.bytes;
            }
            catch (Exception ex)
            {
                throw;
            }
        }


    }
}
