using DALRETEC.Atomic.Common;
using Contracts;

namespace DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.Hdlc.Layers.MacClasses
{
    /// <summary>
    /// Writes the frame format high byte. The segmentation check always returns false, so 0xA0 is
    /// pushed as is.
    /// </summary>
    public class FrameFormat
    {
        ByteBuffer buffer;
        public const byte TYPE3_FRAME_FORMAT_HIGHBYTE = 0xa0;
        public FrameFormat(ByteBuffer buffer)
        {
            this.buffer = buffer;
        }
        public void addHeader()
        {
            byte highByte = TYPE3_FRAME_FORMAT_HIGHBYTE;
            if (segmentaionSubField())
            {
                highByte = Utility.SetBit(highByte, 3); // The frame contains a segmentation sub-field
            }
            buffer.pushUInt8(highByte, ByteBuffer.BeginEnd.Begin);
        }

        // Type3:If clear, the frame does not contain a segmentation sub-field,If set, the frame contains a segmentation sub-field
        public bool segmentaionSubField()
        {
            return false;
        }
    }
}
