/*
 * Wraps a shared ByteBuffer to add or check the 0x7e frame flag. removeFlag pops the front byte,
 * and controlFlag throws if a byte is not the flag.
 */
using DALRETEC.Atomic.Common;
using System;

namespace DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.Hdlc.Layers.MacClasses
{
    public class Flag
    {
        const byte START_END_FLAG = 0x7e;
        public ByteBuffer buffer { get; set; }
        public Flag(ByteBuffer buffer)
        {
            this.buffer = buffer;
        }

        /// <summary>
        /// add a flag for frame. pay attention to add flag in neccesary.
        /// </summary>
        /// <param name="beginEnd"></param>
        public void addFlag(ByteBuffer.BeginEnd beginEnd)
        {
            buffer.pushUInt8(START_END_FLAG, beginEnd);
        }

        public void removeFlag()
        {
            byte flag = buffer.popUInt8();

            controlFlag(flag);
        }

        /// <summary>
        /// Also applied to bytes popped elsewhere, such as the closing flag. The message shows the
        /// value in decimal.
        /// </summary>
        public void controlFlag(byte flag)
        {
            if (flag != START_END_FLAG)
                throw new Exception("Flag mismatch. flag = " + flag);
        }

    }
}
