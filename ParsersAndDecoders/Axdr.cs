/*
 * Encodes and decodes the A-XDR length prefix that comes before variable-size values. A length up
 * to 127 takes one byte. A larger length starts with a byte whose bit 7 is set and whose low bits
 * count the big-endian length bytes that follow. ExtractVariableLength reads such a prefix from a
 * ByteBuffer, and MakeVariableLength builds one. DataTypesToDATA in this document uses
 * MakeVariableLength for array, structure, bit-string and octet-string lengths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Contracts;
using DALRETEC.Atomic.Common;

namespace ParsersAndDecoders
{
    public class Axdr
    {
        /// <summary>
        /// Returns 0 both for a real zero length and when decoding fails, either through an
        /// unsupported byte count or through any exception thrown while popping bytes. The result
        /// alone cannot tell these cases apart.
        /// </summary>
        public static uint ExtractVariableLength(ByteBuffer byteBuffer)
        {
            try
            {
                byte firstByte = byteBuffer.popUInt8();
                // This is the long form. For example, with 0x82 0x01 0x2C, clearing bit 7 leaves
                // 2, so two more bytes are read and give 0x012C = 300.
                if (Utility.TestBit(firstByte, 7))
                {
                    firstByte = Utility.ClearBit(firstByte, 7);
                    byte[] byteArray = new byte[4];

                    switch (firstByte)
                    {

                        case 0x1: //LEN is one byte
                            byteArray = byteBuffer.popBytes(1).ToArray();
                            return (uint)byteArray[0];
                        case 0x2: //LEN is two byte
                            byteArray = byteBuffer.popBytes(2).ToArray();
                            // The wire order is big-endian, so the bytes are reversed into the
                            // little-endian order that BitConverter uses on little-endian
                            // machines.
                            Array.Reverse(byteArray);
                            return BitConverter.ToUInt16(byteArray, 0);
                        case 0x3: //LEN is three byte
                            byteArray = byteBuffer.popBytes(3).ToArray();
                            // BitConverter has no three-byte overload, so the three bytes are
                            // shifted together directly in big-endian order.
                            return (uint)((byteArray[0] << 16) | (byteArray[1] << 8) | byteArray[2]);
                        case 0x4: //LEN is four byte
                            byteArray = byteBuffer.popBytes(4).ToArray();
                            Array.Reverse(byteArray);
                            return BitConverter.ToUInt32(byteArray, 0);
                        // A count of 0 or above 4 returns 0, and only the first byte has been
                        // consumed at that point.
                        default:
                            return 0;
                    }
                }
                else //LEN < 128 => no need to convert
                    return (uint)(firstByte);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Picks the shortest of the short form and the one-, two- or four-byte long forms. It
        /// never emits the three-byte form, although ExtractVariableLength reads it. Examples: 100
        /// gives 0x64, 200 gives 0x81 0xC8, 300 gives 0x82 0x01 0x2C, and 70000 gives 0x84 0x00
        /// 0x01 0x11 0x70.
        /// </summary>
        public static List<byte> MakeVariableLength(uint len)
        {
            List<byte> retValue = new List<byte>();
            if (len >= (int)(0) && len <= 127)
            {
                // On a little-endian machine, index 0 from BitConverter.GetBytes is the lowest
                // byte, and for values up to 127 it holds the whole value.
                byte[] arrayOflength = BitConverter.GetBytes(len);
                retValue.Add(arrayOflength[0]);
                return retValue;
            }
            else if (len >= 128 && len <= (int)(0xFF))
            {
                byte[] arrayOflength = BitConverter.GetBytes(len);
                byte noBytes = 0x1; //Size is one byte
                noBytes = Utility.SetBit(noBytes, 7);
                retValue.Add(noBytes);
                retValue.Add(arrayOflength[0]);
                return retValue;
            }
            else if (len >= 256 && len <= (0xFFFF))
            {
                byte[] arrayOflength = BitConverter.GetBytes(len);
                byte noBytes = 0x2; //Size is two byte
                noBytes = Utility.SetBit(noBytes, 7);
                retValue.Add(noBytes);
                // Index 1 is added before index 0, so the high byte comes first and the result is
                // big-endian.
                retValue.Add(arrayOflength[1]);
                retValue.Add(arrayOflength[0]);
                return retValue;
            }
            else if (len >= 65536 && len <= UInt32.MaxValue)
            {
                byte[] arrayOflength = BitConverter.GetBytes(len);
                byte noBytes = 0x4; //Size is four byte
                noBytes = Utility.SetBit(noBytes, 7);
                retValue.Add(noBytes);
                retValue.Add(arrayOflength[3]);
                retValue.Add(arrayOflength[2]);
                retValue.Add(arrayOflength[1]);
                retValue.Add(arrayOflength[0]);
                return retValue;
            }
            else
                return null;
        }
    }
}
