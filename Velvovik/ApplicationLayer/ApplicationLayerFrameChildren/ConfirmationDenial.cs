/*
 * Represents a confirmation/denial application frame. It serializes as the shared header, then
 * four data unit identification bytes, then the bytes of the denial data frame. A null
 * identification or data frame makes toByteList throw.
 */
using DALRETEC.Atomic.Common;
using Velvovik.ApplicationLayer.Components;
using Velvovik.ApplicationLayer.Components.DataUnitFrames;
using System.Collections.Generic;

namespace Velvovik.ApplicationLayer.ApplicationLayerFrameChildren
{
    public partial class ConfirmationDenial : ApplicationLayerFrame
    {
        
        /// <summary>
        /// A single shared static instance with DA1 and DA2 zero, DT1 0x04 and DT2 zero. Frames
        /// that assign it hold the same object, so changing its fields changes every such frame.
        /// </summary>
        public static DataUnitIdentification ConfirmationDenialDataUnitIdentification=  new DataUnitIdentification()
        {
        DA1 =0x00,
        DA2 =0x00,
        DT1 =0x04,
         DT2=0x00
        };
        public DataUnitIdentification DataUnitIdentification { get; set; }
        public DataFrameConfirmationDenial confirmationDenialDataFrame { get; set; }



        #region FrameFormat
        public override List<byte> toByteList()
        {
            ByteBuffer buffer = new ByteBuffer();
            buffer.pushBytes(base.toByteList(), ByteBuffer.BeginEnd.end);
            buffer.pushBytes(DataUnitIdentification.toByteList(), ByteBuffer.BeginEnd.end);
            buffer.pushBytes(confirmationDenialDataFrame.toByteList(), ByteBuffer.BeginEnd.end);
            return buffer.bytes;
        }
        #endregion
    }
}
