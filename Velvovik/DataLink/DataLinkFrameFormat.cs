/*
 * Models the outer data-link frame: a start byte, a length field written twice, a second start
 * byte, a control byte, five address bytes, the application layer, a checksum and an end byte.
 * toByteList builds the user data first and derives the header and checksum from it. It then
 * appends the trailer and prepends the header. fillByBytes strips the same layout from a received
 * list in place and passes what remains to ApplicationLayerFrame.fillByBytes.
 */
using DALRETEC.Atomic.Common;
using Velvovik.ApplicationLayer;
using Mbus.Models;
using Contracts;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velvovik.DataLink
{
    public class DataLinkFrameFormat
    {

        #region PublicMembers
        public MbusUint16 length { get; set; }
        public byte controlDomain { get; set; }
        public string address { get; set; }
        public ApplicationLayerFrame applicationLayer { get; set; }
        public byte checksum { get; set; }
        public const byte startingCharacter = 0x68;
        public const byte endCharacter = 0x16;

        #region FrameFormat
        public virtual List<byte> toByteList()
        {
            ByteBuffer userDataBytes = new ByteBuffer();

            userDataBytes.pushUInt8(controlDomain, ByteBuffer.BeginEnd.end);
            List<byte> addressIn3 = Utility.FillBytesByHexString(address);
            // Bytes are swapped in pairs (1,0,3,2) with the fifth left in place, and fillByBytes
            // undoes the same swap. The address string must yield at least five bytes.
            userDataBytes.pushBytes(new List<byte>() { addressIn3[1], addressIn3[0], addressIn3[3], addressIn3[2], addressIn3[4] }, ByteBuffer.BeginEnd.end);
            userDataBytes.pushBytes(applicationLayer.toByteList(), ByteBuffer.BeginEnd.end);

            // The header is taken before the trailer is appended, so the length counts only the
            // control, address and application bytes. The checksum covers those same bytes because
            // the header is prepended last.
            List<byte> header = getHeader(userDataBytes);

            userDataBytes.pushBytes(attachTrailer(userDataBytes), ByteBuffer.BeginEnd.end);
            userDataBytes.pushBytes(header, ByteBuffer.BeginEnd.Begin);
            return userDataBytes.bytes;
        }

        #endregion
        #endregion


        #region Functions
        public static DataLinkFrameFormat fillByBytes(List<byte> bytes)
        {

            ByteBuffer buffer = new ByteBuffer(bytes);

            DataLinkFrameFormat DLFormat = new DataLinkFrameFormat();
            buffer.popUInt8();
            // Only the first of the two length copies is kept.
            DLFormat.length = new MbusUint16(extractLength(buffer.popBytes(2)));
            buffer.popBytes(2);
            buffer.popUInt8();

            DLFormat.controlDomain = buffer.popUInt8();
            var addressBytes = buffer.popBytes(5);
            DLFormat.address = Utility.byteArrayToBcdResult(new byte[] { addressBytes[1], addressBytes[0], addressBytes[3], addressBytes[2], addressBytes[4] }).ToString();
            // The checksum sits second from the end and the end byte last. Both are removed before
            // parsing, so the application layer never reads them as payload.
            DLFormat.checksum = buffer.popUInt8(buffer.length - 2);
            buffer.popUInt8(buffer.length - 1);
            // The buffer pops from the input list itself, so the application layer is parsed from
            // what is left of it between the header and the checksum.
            DLFormat.applicationLayer = ApplicationLayerFrame.fillByBytes(bytes);
            if (buffer.length > 0)
            {
                throw new Exception("VELVOVIK Datalink Frame Format problem");
            }

            return DLFormat;
        }
        public static ushort extractLength(List<byte> bytes)
        {

            var fieldValue = MbusUint16.fillByBytes(bytes).value;
            // Drops the two low bits that getHeader sets, so a field of 82 gives 20.
            return (ushort)(fieldValue >> 2);
        }
        #endregion
        #region PrivateMethods
        private List<byte> attachTrailer(ByteBuffer userBytes)
        {

            ByteBuffer trailerBytes = new ByteBuffer();
            checksum = calculateChecksum(userBytes);

            trailerBytes.pushUInt8(checksum, ByteBuffer.BeginEnd.end);
            trailerBytes.pushUInt8(endCharacter, ByteBuffer.BeginEnd.end);

            return trailerBytes.bytes;
        }
        #endregion


        #region StaticMethods
        public static byte calculateChecksum(ByteBuffer userBytes)
        {
            byte checksum = 0;
            for (int i = 0; i < userBytes.bytes.Count; i++)
            {
                // Byte addition wraps, so the result is the sum modulo 256: 0x4A plus 0xC0 gives
                // 0x0A.
                checksum += userBytes.bytes[i];
            }
            return checksum;
        }
        private List<byte> getHeader(ByteBuffer userDataBytes)
        {
            ByteBuffer headerBytes = new ByteBuffer();

            headerBytes.pushUInt8(startingCharacter, ByteBuffer.BeginEnd.end);


            var fieldValue = ((ushort)userDataBytes.bytes.Count);
            fieldValue <<= 2;
            // The count is shifted left two places and the low bits are set to binary 10, so 20
            // bytes become 82 (0x52). Counts above 16383 lose their top bits in the ushort shift.
            fieldValue |= 2;



            // The value is written twice, with GetLowerByte before GetHigherByte each time.
            for (int i = 0; i < 2; i++)
            {
                headerBytes.pushUInt8(Utility.GetLowerByte(fieldValue), ByteBuffer.BeginEnd.end);
                headerBytes.pushUInt8(Utility.GetHigherByte(fieldValue), ByteBuffer.BeginEnd.end);
            }
            headerBytes.pushUInt8(startingCharacter, ByteBuffer.BeginEnd.end);

            return headerBytes.bytes;
        }
        #endregion
    }
}
