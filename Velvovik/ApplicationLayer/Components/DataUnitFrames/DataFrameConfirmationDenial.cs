/*
 * Holds the body of a confirmation or denial reply: a request afn, an identification and a result
 * code, which toByteList writes as one flat byte list.
 */
using DALRETEC.Atomic.Common;
using System.Collections.Generic;
using static Velvovik.ApplicationLayer.ApplicationLayerFrame;

namespace Velvovik.ApplicationLayer.Components.DataUnitFrames
{
    public  class DataFrameConfirmationDenial
    {
        public Afn requestAfn { get; set; }
        public DataUnitIdentification dataUnitIdentification { get; set; }
        public Err err { get; set; }
        public enum Err
        {
            correct =0x00,
            Error = 0x01,
            spare = 0x02
        }



        /// <summary>
        /// Byte order is request afn, four identification bytes, then err.
        /// </summary>
        public List<byte> toByteList()
        {
            ByteBuffer buffer = new ByteBuffer();
            buffer.pushEnum(requestAfn, ByteBuffer.BeginEnd.end);
            // dataUnitIdentification is not checked for null, so it must be set before
            // serializing.
            buffer.pushBytes(dataUnitIdentification.toByteList(), ByteBuffer.BeginEnd.end);
            buffer.pushEnum(err, ByteBuffer.BeginEnd.end);
            return buffer.bytes;
            
        }

    }
}
