/*
 * List<byte> adapter over KeyWrapAlgorithm. Each method copies its lists to arrays, calls the
 * matching wrap or unwrap with the key-encryption key first and the data second, and returns the
 * output as a new list. Exceptions from the algorithm propagate unchanged.
 */
using RFC3394;
using System;
using System.Collections.Generic;
using System.Linq;
using Contracts;
using DALRETEC.Atomic.Ciphering.Model.Keys;
using Hes.Models;

namespace DALRETEC.Atomic.KeyManagement.KeyWrap_Management
{
    public class AES_KeyWrap
    {

        public static List<Byte> WrapKey(List<Byte> kek,List<Byte> plaintext)
        {
          return KeyWrapAlgorithm.WrapKey(kek.ToArray(), plaintext.ToArray()).ToList();
        }
        public static List<Byte> UnwrapKey(List<Byte> kek, List<Byte> ciphertext)
        {
            return KeyWrapAlgorithm.UnwrapKey(kek.ToArray(), ciphertext.ToArray()).ToList();
        }

      

    }
}
