using DALRETEC.Atomic.Common;
using DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.Hdlc;
using DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.Hdlc.HdlcCommands;
using DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.Hdlc.HdlcLibs;
using Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.Hdlc.Layers;

namespace DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.Hdlc
{
    /// <summary>
    /// Wraps a command's bytes with link layer headers and a checksum, using one buffer per call.
    /// </summary>
    public class HdlcHeaderTrailers 
    {
        ByteBuffer buffer;

        public HdlcCommand command { get; set; }

        public HdlcHeaderTrailers(HdlcCommand command)
        {
            this.command = command;
            buffer = new ByteBuffer();
        }

        /// <summary>
        /// Headers Sequence: LLC/MAC->Segmentation->Information apdu->FCS 
        /// </summary>
        public List<byte> addAllHeaders()
        {
            try
            {
                // A fresh buffer is built from the command on each call, so repeated calls do not
                // stack headers.
                buffer = new ByteBuffer(command.toByteList());
                // LLC goes before the checksum so that the checksum covers the LLC bytes.
                addLLC();
                addFcs();
                return buffer.bytes;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Computes the checksum over the current buffer contents and pushes it at the end.
        /// </summary>
        public void addFcs()
        {
            ushort fcs = FCS16.CountFCS16(buffer.bytes.ToArray(), 0, buffer.bytes.Count);
            buffer.pushUInt16(fcs, ByteBuffer.BeginEnd.end);
        }

        /// <summary>
        /// Pops the trailing checksum and compares it against one taken from the rest of the
        /// buffer, and throws on any mismatch.
        /// </summary>
        public void removeFcs()
        {
            ushort fcsRecived = buffer.popUInt16(buffer.bytes.Count - 2);
            ushort fcsComputed = FCS16.CountFCS16(buffer.bytes.ToArray(), 0, buffer.bytes.Count);
            if (fcsRecived != fcsComputed)
                throw new Exception("Frame Check Sequence(FCS) Problem");
        }



        public void addLLC()
        {
            buffer.bytes= Llc.addHeaderTrailers(buffer.bytes);
        }

        public void removeLLC()
        {
            buffer.bytes= Llc.removeHeaderTrailers(buffer.bytes,Llc.CommandOrResponse.Response);
        }

    }
}
