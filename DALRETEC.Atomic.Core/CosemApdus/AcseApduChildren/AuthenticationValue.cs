/*
 * Wraps authentication bytes in two nested tag-length headers, and also offers a random byte
 * generator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace DALRETEC.Atomic.Core.CosemApdus.AcseApduChildren
{
    public class AuthenticationValue
    {
        public readonly List<byte> Value;

        public AuthenticationValue(List<byte> value)
        {
            Value = value;
        }

        /// <summary>
        /// The outer length is Value.Count + 2 because it also covers the inner tag and length
        /// bytes; 8 value bytes encode as 12 in total. A null Value throws on Count.
        /// </summary>
        public List<byte> ToByteList()
        {
            var lst = new List<byte>
            {
                0xAC,
                (byte) (Value.Count + 2),
                0x80,
                (byte) Value.Count,
            };
            lst.AddRange(Value);
            return lst;
        }

        /// <summary>
        /// The size is drawn from minLen up to maxLen - 1, since Random.Next excludes its upper
        /// bound; the bytes themselves come from RandomNumberGenerator.
        /// </summary>
        public static List<byte> GenerateRandom(int minLen, int maxLen)
        {
            var random = new Random();
            int size = random.Next(minLen, maxLen);
            byte[] buffer = new byte[size];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(buffer);
            }
            return buffer.ToList();
        }
    }
}
