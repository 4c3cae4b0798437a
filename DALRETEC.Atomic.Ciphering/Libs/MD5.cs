/*
 * Computes the 16-byte MD5 digest of a byte list with the platform MD5 implementation.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace DALRETEC.Atomic.Ciphering.Libs
{
    public class MD5
    {
        public static byte[] HashToMd5(List<byte> input)
        {
            System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();
            return md5.ComputeHash(input.ToArray());
        }
    }
}
