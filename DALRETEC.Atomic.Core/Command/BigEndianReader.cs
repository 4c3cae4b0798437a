using System;
using System.IO;

namespace DALRETEC.Atomic.Core.Command
{
    /// <summary>
    /// BinaryReader whose multi-byte integers are read high byte first: 0x12 0x34 gives 0x1234.
    /// Single bytes and byte arrays are read as BinaryReader reads them.
    /// </summary>
    public class BigEndianReader : BinaryReader
    {
        public BigEndianReader(Stream stream) : base(stream)
        {
        }

        public override short ReadInt16()
        {
            return (short)ReadUInt16();
        }

        public override ushort ReadUInt16()
        {
            return (ushort)readBigEndian(2);
        }

        public override int ReadInt32()
        {
            return (int)ReadUInt32();
        }

        public override uint ReadUInt32()
        {
            return (uint)readBigEndian(4);
        }

        public override long ReadInt64()
        {
            return (long)ReadUInt64();
        }

        public override ulong ReadUInt64()
        {
            return readBigEndian(8);
        }

        private ulong readBigEndian(int count)
        {
            byte[] bytes = ReadBytes(count);
            if (bytes.Length < count)
                throw new EndOfStreamException();
            ulong value = 0;
            foreach (byte b in bytes)
            {
                value = (value << 8) | b;
            }
            return value;
        }
    }
}
