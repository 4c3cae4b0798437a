/*
 * Assembles a byte sequence from numbered slots: each push stores one byte array at a slot index,
 * and getBytes concatenates the slots in index order. Pushing past the current end pads the gap
 * with one-zero-byte slots, and pushing at an existing index replaces that slot whole, whatever
 * its length. Multi-byte numbers come out most significant byte first on a little-endian host, and
 * each push returns the buffer for chaining.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;




namespace DALRETEC.Atomic.Common.Specifications.Base.Meter
{
    public class ByteBuffer
    {
        private static readonly Byte[] ZERO_BYTE = { 0x00 };

        /// <summary>
        /// The offset of every push indexes this list, not a byte position. After pushByte(2, 7)
        /// and then pushInt32(1, 5), the slots are [00], [00 00 00 05] and [07], and getBytes
        /// returns six bytes.
        /// </summary>
        private List<byte[]> buffer = new List<byte[]>();
        public ByteBuffer()
        {
            //no body
        }
        public ByteBuffer pushByte(int offset, byte value)
        {
            var temp = new byte[1];
            temp[0] = value;
            pushBytes(offset, temp);
            return this;
        }
        public ByteBuffer pushBoolean(int offset, bool flag)
        {
            if (flag)
            {
                pushBytes(offset, new byte[] { 1 });
            }
            else
            {
                pushBytes(offset, new byte[] { 0 });
            }
            return this;

        }
        /// <summary>
        /// Pushes the int32.
        /// </summary>
        /// <param name="offset">The offset.</param>
        /// <param name="value">The value.</param>
        /// <returns>Push a int into byte</returns>
        public ByteBuffer pushInt32(int offset, Int32 value)
        {
            byte[] bytes = BitConverter.GetBytes(value);
            // BitConverter yields host order, and reversing it on a little-endian host gives
            // big-endian, so 258 becomes 00 00 01 02.
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }
            return pushBytes(offset, bytes);
        }
        public ByteBuffer pushUInt32(int offset, UInt32 value)
        {
            byte[] bytes = BitConverter.GetBytes(value);
            // Reversed without checking the host, which gives big-endian order on a little-endian
            // machine; pushUInt16 and pushInt16 do the same.
            Array.Reverse(bytes);
            return pushBytes(offset, bytes);
        }
        public ByteBuffer pushUInt16(int offset, UInt16 value)
        {
            byte[] bytes = BitConverter.GetBytes(value);
            Array.Reverse(bytes);
            return pushBytes(offset, bytes);
        }

        public ByteBuffer pushInt16(int offset, Int16 value)
        {
            byte[] bytes = BitConverter.GetBytes(value);
            Array.Reverse(bytes);
            return pushBytes(offset, bytes);
        }

        public ByteBuffer pushBytes(int offset, byte[] bytes)
        {
            if (buffer.Count <= offset)
            {
                fillZero(offset);

                // The caller's array is stored by reference, so changing it afterwards changes the
                // buffer's content; pushList instead stores the copy made by ToArray.
                buffer.Add(bytes);

            }
            else
            {
                buffer[offset] = bytes;
            }
            return this;
        }
        public ByteBuffer pushList(int offset, List<byte> bytes)
        {
            if (buffer.Count <= offset)
            {
                fillZero(offset);

                buffer.Add(bytes.ToArray());

            }
            else
            {
                buffer[offset] = bytes.ToArray();
            }
            return this;
        }

        public ByteBuffer pushString(int offset, string value)
        {
            List<byte> bytes = new List<byte>();
            foreach (var c in value.ToCharArray())
            {
                // Convert.ToByte(char) throws OverflowException for any character above 255, so
                // only single-byte characters can be pushed.
                bytes.Add(Convert.ToByte(c));
            }
            pushList(offset, bytes);
            return this;
        }

        public List<byte> getBytes()
        {
            var bytes = new List<byte>();
            foreach (var b in buffer)
            {
                bytes.AddRange(b);
            }
            return bytes;
        }

        private void fillZero(int offset)
        {
            for (int i = buffer.Count; i < offset; i++)
            {
                buffer.Add(ZERO_BYTE);
            }
        }
        public override String ToString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (byte[] bytes in buffer)
            {
                for (int i = 0; i < bytes.Length; i++)
                {
                    // Bytes are printed in hex without zero padding, each followed by a space, so
                    // [0A 10] prints as 0xA 0x10 with a trailing space.
                    sb.AppendFormat("0x{0:X} ", bytes[i]);
                }
            }
            return sb.ToString();
        }

    }
}
