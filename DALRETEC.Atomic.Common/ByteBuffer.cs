/*
 * Wraps a growable byte list and reads and writes big-endian integers, byte runs, ASCII strings
 * and single-precision floats, with the most significant byte first. Each typed write has a "set"
 * form that overwrites bytes already present and a "push" form that inserts new bytes. Each form
 * has an overload taking an explicit index and one taking BeginEnd, which turns into index 0 or a
 * tail index and then calls the index overload. Reads come as "get", which leaves the list
 * unchanged, and "pop", which calls get and then removes the same bytes, so repeated pops from
 * index 0 consume a message front to back. All members share the one public bytes list, which
 * callers may also replace or edit directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Contracts;

namespace DALRETEC.Atomic.Common
{
    public class ByteBuffer
    {
        #region Enum
        /// <summary>
        /// Chooses the position for the BeginEnd overloads: Begin is index 0, while end means after
        /// the last byte for push and the last N bytes for set, where N is the width being written.
        /// </summary>
        public enum BeginEnd
        {
            Begin,
            end
        }
        #endregion

        #region FIELDS
        /// <summary>
        /// Public and settable, so a caller can swap the list out; every method reads the list
        /// through this property at call time.
        /// </summary>
        public List<byte> bytes { get; set; } = new List<byte>();
        #endregion

        #region C'tor
        public ByteBuffer()
        {
            this.bytes = new List<byte>();
        }

        public ByteBuffer(List<byte> bytes)
        {
            // Keeps the caller's list itself rather than a copy, so changes made here and through
            // the caller's reference affect the same data; a null argument makes later calls
            // throw.
            this.bytes = bytes;
        }

        public ByteBuffer(byte[] bytes)
        {
            // Copies the array into a new list, so later changes here do not touch the array.
            this.bytes = new List<byte>(bytes);
        }
        #endregion

        #region set method For custom

        public void setUInt8(byte value, BeginEnd beginEnd)
        {
            if (beginEnd == BeginEnd.Begin)
            {
                setUInt8(0, value);
            }
            else
            {
                // With end only the single last byte is overwritten; on an empty list the index is
                // -1 and List<byte> throws ArgumentOutOfRangeException.
                setUInt8(bytes.Count - 1, value);
            }
        }
        public void pushUInt8(byte value, BeginEnd beginEnd)
        {
            if (beginEnd == BeginEnd.Begin)
            {
                pushUInt8(0, value);
            }
            else
            {
                // Insert at Count appends to the tail, while Begin inserts at 0 and shifts every
                // existing byte up by one.
                pushUInt8(bytes.Count, value);
            }
        }
        public void setUInt8(int index, byte value)
        {
            // The index must be below Count, because set never grows the list.
            this.bytes[index] = value;
        }

        public void pushUInt8(int index, byte value)
        {
            this.bytes.Insert(index, value);
        }

        public void setEnum(Enum value, BeginEnd beginEnd)
        {
            // Convert.ToByte goes through the enum's underlying value, so a value above 255 or
            // below 0 throws OverflowException rather than being truncated.
            setUInt8(Convert.ToByte(value), beginEnd);
        }

        public void pushEnum(Enum value, BeginEnd beginEnd)
        {
            pushUInt8(Convert.ToByte(value), beginEnd);
        }

        public void setUInt16(ushort value, BeginEnd beginEnd)
        {
            if (beginEnd == BeginEnd.Begin)
            {
                setUInt16(0, value);
            }
            else
            {
                // Starts at Count - 2, so it overwrites the last two bytes.
                setUInt16(bytes.Count - 2, value);
            }
        }

        public void pushUInt16(ushort value, BeginEnd beginEnd)
        {
            if (beginEnd == BeginEnd.Begin)
            {
                pushUInt16(0, value);
            }
            else
            {
                pushUInt16(bytes.Count, value);
            }
        }

        public void pushInt16(Int16 value, BeginEnd beginEnd)
        {
            if (beginEnd == BeginEnd.Begin)
            {
                pushInt16(0, value);
            }
            else
            {
                pushInt16(bytes.Count, value);
            }
        }

        public void setInt16(Int16 value, BeginEnd beginEnd)
        {
            if (beginEnd == BeginEnd.Begin)
            {
                setInt16(0, value);
            }
            else
            {
                setInt16(bytes.Count - 2, value);
            }
        }

        public void setUInt16(int index, UInt16 value)
        {
            // Example: 0x1234 stores 0x12 at index and 0x34 at index + 1, and both positions must
            // already exist.
            this.bytes[index] = (byte)((value >> 0x08) & 0xFF);
            this.bytes[index + 1] = (byte)((value >> 0x00) & 0xFF);
        }

        public void pushUInt16(int index, UInt16 value)
        {
            // The high byte is inserted first and the low byte right after it, so the pair lands
            // in big-endian order; pushing 0x1234 at the end of [0xAA] gives [0xAA, 0x12, 0x34].
            this.bytes.Insert(index, (byte)((value >> 0x08) & 0xFF));
            this.bytes.Insert(index + 1, (byte)((value >> 0x00) & 0xFF));
        }

        public void setInt16(int index, Int16 value)
        {
            // The short is widened to int and shifted arithmetically, but the 0xFF mask keeps only
            // the wanted byte, so -2 (0xFFFE) writes 0xFF and then 0xFE.
            this.bytes[index] = (byte)((value >> 0x08) & 0xFF);
            this.bytes[index + 1] = (byte)((value >> 0x00) & 0xFF);
        }

        public void pushInt16(int index, Int16 value)
        {
            this.bytes.Insert(index, (byte)((value >> 0x08) & 0xFF));
            this.bytes.Insert(index + 1, (byte)((value >> 0x00) & 0xFF));
        }

        public void pushUInt32(uint value, BeginEnd beginEnd)
        {
            if (beginEnd == BeginEnd.Begin)
            {
                pushUInt32(0, value);
            }
            else
            {
                pushUInt32(bytes.Count, value);
            }
        }

        public void setUInt32(uint value, BeginEnd beginEnd)
        {
            if (beginEnd == BeginEnd.Begin)
            {
                setUInt32(0, value);
            }
            else
            {
                // Like the other End set overloads this overwrites the last bytes of the buffer.
                setUInt32(bytes.Count - 4, value);
            }
        }

        public void pushInt32(int value, BeginEnd beginEnd)
        {
            if (beginEnd == BeginEnd.Begin)
            {
                pushInt32(0, value);
            }
            else
            {
                pushInt32(bytes.Count, value);
            }
        }

        public void setInt32(int value, BeginEnd beginEnd)
        {
            if (beginEnd == BeginEnd.Begin)
            {
                setInt32(0, value);
            }
            else
            {
                setInt32(bytes.Count - 4, value);
            }
        }

        public void pushUInt32(int index, UInt32 item)
        {
            // Four inserts at consecutive indexes keep big-endian order, so 0x01020304 pushed into
            // an empty list gives [01, 02, 03, 04].
            bytes.Insert(index, (byte)((item >> 0x18) & 0xFF));
            bytes.Insert(index + 1, (byte)((item >> 0x10) & 0xFF));
            bytes.Insert(index + 2, (byte)((item >> 0x08) & 0xFF));
            bytes.Insert(index + 3, (byte)((item >> 0x00) & 0xFF));
        }

        public void setUInt32(int index, UInt32 item)
        {
            // Overwrites four existing positions starting at index, so index + 3 must be below
            // Count.
            bytes[index] = (byte)((item >> 0x18) & 0xFF);
            bytes[index + 1] = (byte)((item >> 0x10) & 0xFF);
            bytes[index + 2] = (byte)((item >> 0x08) & 0xFF);
            bytes[index + 3] = (byte)((item >> 0x00) & 0xFF);
        }

        public void setInt32(int index, Int32 item)
        {
            // A negative value writes its two's-complement bytes, so -1 writes FF FF FF FF, the
            // same as uint 0xFFFFFFFF.
            bytes[index] = (byte)((item >> 0x18) & 0xFF);
            bytes[index + 1] = (byte)((item >> 0x10) & 0xFF);
            bytes[index + 2] = (byte)((item >> 0x08) & 0xFF);
            bytes[index + 3] = (byte)((item >> 0x00) & 0xFF);
        }

        public void pushInt32(int index, int item)
        {
            bytes.Insert(index, (byte)((item >> 0x18) & 0xFF));
            bytes.Insert(index + 1, (byte)((item >> 0x10) & 0xFF));
            bytes.Insert(index + 2, (byte)((item >> 0x08) & 0xFF));
            bytes.Insert(index + 3, (byte)((item >> 0x00) & 0xFF));
        }

        public void pushUInt64(ulong value, BeginEnd beginEnd)
        {
            if (beginEnd == BeginEnd.Begin)
            {
                pushUInt64(0, value);
            }
            else
            {
                pushUInt64(bytes.Count, value);
            }
        }

        public void setUInt64(ulong value, BeginEnd beginEnd)
        {
            if (beginEnd == BeginEnd.Begin)
            {
                setUInt64(0, value);
            }
            else
            {
                // The end form overwrites the last eight bytes, so the list must already hold at
                // least eight.
                setUInt64(bytes.Count - 8, value);
            }
        }

        public void setInt64(long value, BeginEnd beginEnd)
        {
            if (beginEnd == BeginEnd.Begin)
            {
                setInt64(0, value);
            }
            else
            {
                setInt64(bytes.Count - 8, value);
            }
        }

        public void setUInt64(int index, ulong item)
        {
            // Shifts from 0x38 (56) down to 0x00 take the bytes from most to least significant, so
            // ulong 1 writes seven zero bytes and then 0x01.
            bytes [index] = (byte)((item >> 0x38) & 0xFF);
            bytes [index + 1] = (byte)((item >> 0x30) & 0xFF);
            bytes [index + 2] = (byte)((item >> 0x28) & 0xFF);
            bytes [index + 3] = (byte)((item >> 0x20) & 0xFF);
            bytes [index + 4] = (byte)((item >> 0x18) & 0xFF);
            bytes [index + 5] = (byte)((item >> 0x10) & 0xFF);
            bytes [index + 6] = (byte)((item >> 0x08) & 0xFF);
            bytes [index + 7] = (byte)((item >> 0x00) & 0xFF);
        }

        public void pushUInt64(int index, ulong item)
        {
            // Each byte is inserted just after the previous one, so the run appears in the list
            // unreversed.
            bytes.Insert(index, (byte)((item >> 0x38) & 0xFF));
            bytes.Insert(index + 1, (byte)((item >> 0x30) & 0xFF));
            bytes.Insert(index + 2, (byte)((item >> 0x28) & 0xFF));
            bytes.Insert(index + 3, (byte)((item >> 0x20) & 0xFF));
            bytes.Insert(index + 4, (byte)((item >> 0x18) & 0xFF));
            bytes.Insert(index + 5, (byte)((item >> 0x10) & 0xFF));
            bytes.Insert(index + 6, (byte)((item >> 0x08) & 0xFF));
            bytes.Insert(index + 7, (byte)((item >> 0x00) & 0xFF));
        }

        public void setInt64(int index, Int64 item)
        {
            // Most significant byte first, the same order as setUInt64.
            bytes [index] = (byte)((item >> 0x38) & 0xFF);
            bytes [index + 1] = (byte)((item >> 0x30) & 0xFF);
            bytes [index + 2] = (byte)((item >> 0x28) & 0xFF);
            bytes [index + 3] = (byte)((item >> 0x20) & 0xFF);
            bytes [index + 4] = (byte)((item >> 0x18) & 0xFF);
            bytes [index + 5] = (byte)((item >> 0x10) & 0xFF);
            bytes [index + 6] = (byte)((item >> 0x08) & 0xFF);
            bytes [index + 7] = (byte)((item >> 0x00) & 0xFF);
        }

        public void pushBytes(List<byte> value, BeginEnd beginEnd)
        {
            // A null list is ignored and nothing is inserted.
            if (value != null)
            {
                if (beginEnd == BeginEnd.Begin)
                {
                    pushBytes(value, 0, value.Count);
                }
                else
                {
                    pushBytes(value, bytes.Count, value.Count);
                }
            }
        }

        public void setBytes(List<byte> value, BeginEnd beginEnd)
        {
            if (value != null)
            {
                if (beginEnd == BeginEnd.Begin)
                {
                    setBytes(value, 0, value.Count);
                }
                else
                {
                    // Begins at Count - value.Count, so it overwrites the last bytes.
                    setBytes(value, bytes.Count - value.Count, value.Count);
                }
            }
        }
        #endregion
        #region set method


        public void pushBytes(int index, List<byte> value)
        {
            if (value != null)
            {
                pushBytes(value, index, value.Count);
            }
        }


        public List<byte> popBytes(int num)
        {
            // Takes num bytes from the front; GetRange throws when num exceeds Count, before
            // RemoveRange runs, so a short buffer is left unchanged.
            List<byte> ret = bytes.GetRange(0, num);
            bytes.RemoveRange(0, num);
            return ret;
        }

        public void setBytes(int index, List<byte> value)
        {
            if (value != null)
            {
                setBytes(value, index, value.Count);
            }
        }

        public void setBytes(List<byte> value, int index, int count)
        {
            // A zero count does nothing; otherwise the first count items of value are copied over
            // bytes[index] onward, so every target position must exist and value must hold at
            // least count items.
            if (value != null && count != 0)
            {
                for (int i = 0; i < count; i++)
                {
                    bytes[index + i] = value[i];
                }
            }
        }

        public void pushBytes(List<byte> value, int index, int count)
        {
            if (value != null && count != 0)
            {
                // GetRange takes only the first count items of value, so a count below value.Count
                // inserts just a prefix.
                bytes.InsertRange(index, value.GetRange(0, count));
            }
        }

        public void pushObject(object value, BeginEnd beginEnd)
        {
            if (value != null)
            {
                // The switch matches the runtime type of the boxed value; types with no case, such
                // as sbyte, float, byte[] or a boxed enum, fall through to default and throw.
                switch (value)
                {
                    case List<byte> byteList:
                        pushBytes(byteList, beginEnd);
                        break;
                    case byte value1:
                        pushUInt8(value1, beginEnd);
                        break;
                    case ushort value1:
                        pushUInt16(value1, beginEnd);
                        break;
                    case uint value1:
                        pushUInt32(value1, beginEnd);
                        break;
                    case ulong value1:
                        pushUInt64(value1, beginEnd);
                        break;
                    case short value1:
                        pushInt16(value1, beginEnd);
                        break;
                    case int value1:
                        pushInt32(value1, beginEnd);
                        break;
                    // A long is written as its eight two's-complement bytes.
                    case long value1:
                        pushUInt64(unchecked((ulong)value1), beginEnd);
                        break;
                    case string value1:
                        // Encoding.ASCII writes one byte per char and replaces characters outside
                        // 0–127 with '?', so the pushed length equals the string length.
                        pushBytes(Encoding.ASCII.GetBytes(value1).ToList(), beginEnd);
                        break;
                    default:
                        throw new ArgumentException("Invalid object type.");
                }
            }
        }
        #endregion

        public override string ToString()
        {
            // Hands an array copy of the bytes to the ConvertToHexStringWithout extension from
            // Contracts.
            return bytes.ToArray().ConvertToHexStringWithout();
        }

        #region get methods
        public byte popUInt8()
        {
            return popUInt8(0);
        }

        public byte getUInt8()
        {
            return getUInt8(0);
        }

        public byte getUInt8(int index)
        {
            // An index at or past Count throws OutOfMemoryException; a negative index passes this
            // test, and List<byte> then throws ArgumentOutOfRangeException.
            if(index >= this.bytes.Count)
            {
                throw new System.OutOfMemoryException();
            }
            return this.bytes[index];
        }

        public byte popUInt8(int index)
        {
            // Reading before removing means a failed read throws while the list is still
            // untouched.
            byte ret = getUInt8(index);
            bytes.RemoveAt(index);
            return ret;
        }

        public ushort getUInt16()
        {
            return getUInt16(0);
        }

        public ushort popUInt16()
        {
            return popUInt16(0);
        }

        public ushort getUInt16(int index)
        {
            // Fails when fewer than two bytes remain from index.
            if (index + 2 > this.bytes.Count)
            {
                throw new System.OutOfMemoryException();
            }
            // Example: [0x01, 0x02] reads as 0x0102, which is 258.
            return (UInt16)(((this.bytes[index] & 0xFF) << 8) | (this.bytes[index + 1] & 0xFF));
        }

        public ushort popUInt16(int index)
        {
            var ret = getUInt16(index);
            bytes.RemoveRange(index, 2);
            return ret;
        }

        public uint getUInt32()
        {
            return getUInt32(0);
        }

        public uint popUInt32()
        {
            return popUInt32(0);
        }

        public uint getUInt32(int index)
        {
            if(index + 4 > this.bytes.Count)
            {
                throw new System.OutOfMemoryException();
            }
            // The first byte shifted by 24 lands in the int sign bit, and the cast to uint
            // reinterprets it, so [0x80, 0, 0, 0] gives 0x80000000 and [0, 0, 1, 0] gives 256.
            return (UInt32)(((this.bytes[index] & 0xFF) << 24) | ((this.bytes[index + 1] & 0xFF) << 16) | ((this.bytes[index + 2] & 0xFF) << 8) | ((this.bytes[index + 3] & 0xFF) << 0));
        }

        public uint popUInt32(int index)
        {
            var ret = getUInt32(index);
            bytes.RemoveRange(index, 4);
            return ret;
        }

        public float getFloat()
        {
            return getFloat(0);
        }

        public float popFloat()
        {
            return popFloat(0);
        }

        public float getFloat(int index)
        {
            // BitConverter uses machine byte order, so on little-endian hosts the four bytes are
            // reversed to read big-endian like the other readers. It copies the whole
            // buffer on each call and checks no length before that.
            byte[] raw = bytes.ToArray();
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(raw, index, 4);
            }
            float ret = BitConverter.ToSingle(raw, index);
            return ret;
        }

        public float popFloat(int index)
        {
            // getFloat reverses bytes only in its own array copy, so the list still holds the
            // original order when these four bytes are removed.
            var ret = getFloat(index);
            bytes.RemoveRange(index, 4);
            return ret;
        }

        public string getString(int count)
        {
            return getString(0, count);
        }

        public string popString(int count)
        {
            return popString(0, count);
        }

        public string getString(int index, int count)
        {
            if(index + count > this.bytes.Count)
            {
                throw new System.OutOfMemoryException();
            }
            // ASCII decoding turns any byte above 0x7F into '?'.
            return Encoding.ASCII.GetString(bytes.ToArray(), index, count);
        }

        public string popString(int index, int count)
        {
            string ret = getString(index, count);
            // Removes exactly the range that was just decoded.
            bytes.RemoveRange(index, count);
            return ret;
        }

        #region method for custom
        public int length
        {
            // Mirrors bytes.Count, so it follows any list later assigned to bytes.
            get { return bytes.Count; }
        }
        #endregion
        #endregion
    }
}
