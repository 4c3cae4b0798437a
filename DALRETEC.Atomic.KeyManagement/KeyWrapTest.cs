/*
 * Wraps a fixed key, given as hex, under a fixed key-encryption key and returns the result as a
 * hex string, running AES_KeyWrap and the hex helpers from start to end.
 */
using Contracts;
using DALRETEC.Atomic.KeyManagement.KeyWrap_Management;
using System;
using System.Collections.Generic;

namespace DALRETEC.Atomic.KeyManagement
{
    public class KeyWrapTest
    {
        public static String wrapp()
        {
            //Start Encryption .
            List<byte> unicastCipheringKeyHL = AES_KeyWrap.WrapKey(Utility.FillBytesByHexString("001CBEFA94F8F85FC803B93702323438CA76B873B19D0DA2"), Utility.FillBytesByHexString("00112233445566778899AABBCCDDEEFF"));

            return Utility.ConvertToHexString(unicastCipheringKeyHL.ToArray());

        }



    }
}
