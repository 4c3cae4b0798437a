/*
 * Computes a CRC-32 checksum of a byte list by copying it into an array first.
 */
using System.Collections.Generic;
using System.Linq;

using DALRETEC.Atomic.ImageTransfer.CRC.Libs;

namespace DALRETEC.Atomic.ImageTransfer.CRC
{
    public class CrcManager
    {

        public static uint make(List<byte> bytes)
        {
            return Crc32.Compute(bytes.ToArray());
        }
    }
}
