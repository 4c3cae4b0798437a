/*
 * Wraps a 16-bit unsigned value, converting it to a low-byte-first two-byte list and back from
 * bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mbus.Models
{
    public class MbusUint16
    {
        public ushort value { get; set; }

        public MbusUint16(ushort value)
        {
            this.value = value;
        }

        public virtual List<byte> toByteList()
        {
            // For 0x1234, a is 0x34 and b is 0x12.
            byte a = (byte) (value & 0xFF);
            byte b = (byte) ((value & 0xFF00) >> 8);
            List<byte> ll = new List<byte>
            {
                a, b
            };
            return ll;
        }

        public static MbusUint16 fillByBytes(List<byte> bytes)
        {
            // Reads only the first two bytes, in the machine's byte order; fewer than two bytes
            // throws.
            ushort result = BitConverter.ToUInt16(bytes.ToArray(), 0);
            return new MbusUint16(result);
        }

        public override string ToString()
        {
            return value.ToString();
        }
    }
}
