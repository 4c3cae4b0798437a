namespace DALRETEC.Atomic.Core.HeadEndModels.MeterProtocols.Hdlc.HdlcLibs
{
    /// <summary>
    /// HDLC frame check sequence (CRC-16/X.25, IEC 62056-46, RFC 1662).
    /// </summary>
    public class FCS16
    {
        private const ushort INITIAL_FCS = 0xFFFF;
        private const ushort POLYNOMIAL = 0x8408; // 0x1021 reflected

        /// <summary>
        /// Checks count bytes from offset. The result has the first byte sent on the line as its
        /// high byte, so ByteBuffer.pushUInt16 writes it in line order: for A0 07 03 21 93 it is
        /// 0x0F01, sent as 0F 01.
        /// </summary>
        public static ushort CountFCS16(byte[] buffer, int offset, int count)
        {
            ushort fcs = INITIAL_FCS;
            for (int i = offset; i < offset + count; i++)
            {
                fcs ^= buffer[i];
                for (int bit = 0; bit < 8; bit++)
                {
                    if ((fcs & 0x0001) != 0)
                        fcs = (ushort)((fcs >> 1) ^ POLYNOMIAL);
                    else
                        fcs = (ushort)(fcs >> 1);
                }
            }
            fcs ^= 0xFFFF;
            // The line carries the low byte first.
            return (ushort)((fcs << 8) | (fcs >> 8));
        }
    }
}
