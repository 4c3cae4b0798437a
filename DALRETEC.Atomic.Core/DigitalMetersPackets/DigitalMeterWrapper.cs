/*
 * Extends the eight-byte wrapper with a five-byte digital header: a marker byte, a zero byte, an
 * address-length byte of 2 and a 16-bit address. The base length field counts these five bytes
 * along with the payload. toByteList adds 5 and readWrapperAsync subtracts it, so len is the
 * payload size on both sides; for example, a 20-byte payload is written with a base length of 25.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DALRETEC.Atomic.Core.CosemApdus;
using DALRETEC.Atomic.Common;

namespace DALRETEC.Atomic.Core.DigitalMetersPackets
{
    public class DigitalMeterWrapper : Wrapper
    {
        public const byte DIGITAL_HEADER_HIGH_BYTE = 0xE6;
        public const byte DIGITAL_HEADER_LOW_BYTE = 0x00;
        public const byte DIGITAL_HEADER_ADDRESS_LENGTH = 0x02;
        public readonly ushort digitalAddress;

        public const ushort DIGITALWRAPPER_LENGTH=5;

        public DigitalMeterWrapper(ushort ver, ushort sPort, ushort dPort, ushort len, ushort digitalAddress)
            : base(ver, sPort, dPort, len)
        {
            this.digitalAddress = digitalAddress;
        }
        public DigitalMeterWrapper(ushort ver, ushort sPort, ushort dPort, ushort digitalAddress)
            : base(ver, sPort, dPort)
        {
            this.digitalAddress = digitalAddress;
        }
        public override List<byte> toByteList(ushort len)
        {
            ByteBuffer bytes = new ByteBuffer(base.toByteList((ushort)(len + DigitalMeterWrapper.DIGITALWRAPPER_LENGTH)));
            bytes.pushUInt8(DigitalMeterWrapper.DIGITAL_HEADER_HIGH_BYTE, ByteBuffer.BeginEnd.end);
            bytes.pushUInt8(DigitalMeterWrapper.DIGITAL_HEADER_LOW_BYTE, ByteBuffer.BeginEnd.end);
            bytes.pushUInt8(DigitalMeterWrapper.DIGITAL_HEADER_ADDRESS_LENGTH, ByteBuffer.BeginEnd.end);
            bytes.pushUInt16(this.digitalAddress, ByteBuffer.BeginEnd.end);
            return bytes.bytes;
        }
        internal static async Task<Tuple<Wrapper, string>> readWrapperAsync(HeadEndModels.MeterProtocols.WrapperBasedChildren.DigitalWrapperBased wrapperBased)
        {
            // Reads the base header and the digital header together, 13 bytes in one call.
            ByteBuffer bytes = new ByteBuffer(await wrapperBased.receiveByteArrayAsync(DigitalMeterWrapper.DIGITALWRAPPER_LENGTH + (int)Wrapper.sizeOF));
            string retString = bytes.ToString();
            ushort ver = (ushort)bytes.popUInt16();
            UInt16 sPort = bytes.popUInt16();
            UInt16 dPort = bytes.popUInt16();
            // The subtraction is done as ushort, so a received length under 5 wraps to a large
            // value.
            UInt16 len = (ushort)((ushort)bytes.popUInt16() - DigitalMeterWrapper.DIGITALWRAPPER_LENGTH);
            byte headerHigh = (byte)bytes.popUInt8();
            UInt16 headerLow = bytes.popUInt8();
            byte addrLen = bytes.popUInt8();
            // An incoming header must start with 0xE7, not the 0xE6 that toByteList writes, and
            // must carry the zero byte and address length 2, or the read throws.
            if (!(headerHigh==0xE7 && headerLow==DigitalMeterWrapper.DIGITAL_HEADER_LOW_BYTE &&addrLen==DigitalMeterWrapper.DIGITAL_HEADER_ADDRESS_LENGTH))
            {
                throw new Exception("Digital Header Problem ");
            }
            UInt16 address= (ushort)bytes.popUInt16();
            return new Tuple<Wrapper, string>(new DigitalMeterWrapper(ver, sPort, dPort, len,address), retString);
        }
    }
}
