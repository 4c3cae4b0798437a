/*
 * Builds the additional authenticated data that goes with AES-GCM, chosen by security type. No
 * security and encryption only give an empty list. Authentication only gives the security control
 * byte, then the authentication key, then the plaintext. Authenticated encryption gives the
 * control byte and then the key, with no plaintext.
 */
using DALRETEC.Atomic.Ciphering.Model;
using System.Collections.Generic;

namespace DALRETEC.Atomic.Ciphering.AesGcmManagement
{
    public class Additional_Authenticated_Data
    {
        /// <summary>
        /// Any other enum value falls to the default branch and also returns an empty list; the
        /// control byte comes from SC.toByte, so SC is used only in the two authenticated cases.
        /// </summary>
        public static List<byte> generate(
            List<byte> PlainBytes,
            EnumsKeyManagement.SecurityType securityType,
            List<byte> Authentication_Key,
            Security_Control_Byte SC
        )
        {
            List<byte> Additional_Authenticated_Data = new List<byte>();

            switch (securityType)
            {
                case EnumsKeyManagement.SecurityType.NoSecurity:
                    break;
                case EnumsKeyManagement.SecurityType.EncryptionOnly:
                    break;
                case EnumsKeyManagement.SecurityType.AuthenticationOnly:
                    Additional_Authenticated_Data.Add(SC.toByte());
                    Additional_Authenticated_Data.AddRange(Authentication_Key);
                    Additional_Authenticated_Data.AddRange(PlainBytes);
                    break;
                case EnumsKeyManagement.SecurityType.AuthenticatedEncryption:
                    Additional_Authenticated_Data.Add(SC.toByte());
                    Additional_Authenticated_Data.AddRange(Authentication_Key);
                    break;
                default:
                    break;
            }

            return Additional_Authenticated_Data;
        }
    }
}
