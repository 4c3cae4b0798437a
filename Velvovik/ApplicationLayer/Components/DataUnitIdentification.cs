/*
 * Holds the four data unit identification bytes and maps them to point and function numbers. getP
 * and getF find the first set bit of DA1 or DT1 with getFirstSetIndexBit, then add an offset
 * chosen by DA2 or DT2. fillByBytes and toByteList both use the byte order DA1, DA2, DT1, DT2.
 */
using DALRETEC.Atomic.Common;
using System;
using System.Collections.Generic;
using Contracts;

namespace Velvovik.ApplicationLayer.Components
{
    public class DataUnitIdentification
    {
        public byte DA1 { get; set; }
        public byte DA2 { get; set; }
        public byte DT1 { get; set; }
        public byte DT2 { get; set; }
        public int getP()
        {
            // When both bytes are zero the point is 0. DA2 0x01 maps to 1 through 8 and DA2 0x02
            // to 9 through 16, so a set bit found at index 0 with DA2 0x02 gives 9. Any other DA2
            // value throws, as does DA1 zero with a nonzero DA2.
            if (DA2 == 0x00 && DA1 == 0x00)
            {
                return 0;
            }
            else if (DA2 == 0x01)
            {
                return getFirstSetIndexBit(DA1)+1;
            }
            else if (DA2 == 0x02)
            {
                return getFirstSetIndexBit(DA1)+9;
            }
            throw new NotImplementedException("Not Implemented DA2");
        }
        public int getF()
        {
            if (DT2 == 0x00)
            {
                return getFirstSetIndexBit(DT1) + 1;
            }
            else if (DT2 == 0x01)
            {
                return getFirstSetIndexBit(DT1) + 9;
            }
            throw new NotImplementedException("Not Implemented DT2");
        }
        /// <summary>
        /// Returns the first index from 0 to 7 that Utility.TestBit reports set, so when several
        /// bits are set only that one counts. A zero byte throws.
        /// </summary>
        private int getFirstSetIndexBit(byte inp)
        {
            for(int i = 0; i < 8; i++)
            {

                if (Utility.TestBit(inp, i))
                {
                    return i;
                }
            }
            throw new Exception("Unknown Data Unit Identification");
        }

        public List<byte> toByteList()
        {
            return new List<byte>() { DA1, DA2, DT1, DT2 };
        }

        internal static DataUnitIdentification fillByBytes(List<byte> bytes)
        {
            var buffer = new ByteBuffer(bytes);
            DataUnitIdentification dataUnitIdentification = new DataUnitIdentification();
            dataUnitIdentification.DA1 = buffer.popUInt8();
            dataUnitIdentification.DA2 = buffer.popUInt8();
            dataUnitIdentification.DT1 = buffer.popUInt8();
            dataUnitIdentification.DT2 = buffer.popUInt8();
            return dataUnitIdentification;
        }
    }
}
