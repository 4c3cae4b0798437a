/*
 * Produces the same four constant bytes on each call, so the AARQ length sums always count four
 * bytes for this field.
 */
using System.Collections.Generic;

namespace DALRETEC.Atomic.Core.CosemApdus.AcseApduChildren
{
    public class SenderAcseRequirements
    {
        public List<byte> ToByteList()
        {
            return new List<byte>
            {
                0x8a,
                0x02,
                0x07,
                0x80
            };
        }
    }
}
