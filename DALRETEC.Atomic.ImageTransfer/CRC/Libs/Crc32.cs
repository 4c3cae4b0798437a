/*
 * Computes a CRC-32 of a whole byte array in one pass, shifting bit by bit without a lookup table.
 */
namespace DALRETEC.Atomic.ImageTransfer.CRC.Libs
{
    /// <summary>
    /// Standard CRC-32 (IEEE 802.3, reflected, polynomial 0xEDB88320): "123456789" gives
    /// 0xCBF43926.
    /// </summary>
    public class Crc32
    {
        private const uint POLYNOMIAL = 0xEDB88320;

        public static uint Compute(byte[] bytes)
        {
            // Starting from all ones and inverting at the end makes leading zero bytes change the
            // checksum; an empty array gives 0.
            uint crc = 0xFFFFFFFF;
            foreach (byte b in bytes)
            {
                crc ^= b;
                for (int bit = 0; bit < 8; bit++)
                {
                    if ((crc & 1) != 0)
                        crc = (crc >> 1) ^ POLYNOMIAL;
                    else
                        crc >>= 1;
                }
            }
            return ~crc;
        }
    }
}
