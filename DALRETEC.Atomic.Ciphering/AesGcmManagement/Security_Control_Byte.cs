/*
 * Packs and unpacks a one-byte security control header. The suite id goes through GetLowerNibble.
 * Utility's bit helpers place authentication at position 4, encryption at 5, broadcast versus
 * unicast at 6 and compression at 7. The two constructors build it from explicit flags or from a
 * security type, readByte parses a received byte, and toByte serializes it.
 * Additional_Authenticated_Data.generate calls toByte to place this byte at the front of the
 * authenticated data.
 */
using DALRETEC.Atomic.Ciphering.Model;
using Contracts;


namespace DALRETEC.Atomic.Ciphering.AesGcmManagement
{
    public class Security_Control_Byte
    {
        /// <summary>
        /// Only its lower four bits reach the serialized byte.
        /// </summary>
        public EnumsKeyManagement.Security_Suite_Id securitySuiteId;
        public EnumsKeyManagement.Key_Set keySet;
        public bool A = false; // if true then Authentication_Tag will be computed and added to cipher text
        public bool E = false; // if false  plain text will not be ciphered
        public EnumsKeyManagement.CompressionUse Compression;
        /// <summary>
        /// Stores the flags as given, so any mix of E and A is possible; suite id and compression
        /// default to Zero and NoCompression.
        /// </summary>
        public Security_Control_Byte(EnumsKeyManagement.Key_Set keySet, bool Encryption, bool authentication, EnumsKeyManagement.Security_Suite_Id securitySuiteId = EnumsKeyManagement.Security_Suite_Id.Zero, EnumsKeyManagement.CompressionUse CompressionUse = EnumsKeyManagement.CompressionUse.NoCompression)
        {
            this.keySet = keySet;
            this.E = Encryption;
            this.A = authentication;
            this.securitySuiteId = securitySuiteId;
            this.Compression = CompressionUse;
        }
        public Security_Control_Byte(EnumsKeyManagement.Key_Set keySet, EnumsKeyManagement.SecurityType securityType, EnumsKeyManagement.Security_Suite_Id securitySuiteId = EnumsKeyManagement.Security_Suite_Id.Zero, EnumsKeyManagement.CompressionUse CompressionUse = EnumsKeyManagement.CompressionUse.NoCompression)
        {
            this.keySet = keySet;
            switch (securityType)
            {
                case EnumsKeyManagement.SecurityType.NoSecurity:
                    break;
                case EnumsKeyManagement.SecurityType.EncryptionOnly:
                    E = true;
                    break;
                case EnumsKeyManagement.SecurityType.AuthenticationOnly:
                    A = true;
                    break;
                case EnumsKeyManagement.SecurityType.AuthenticatedEncryption:
                    A = true;
                    E = true;
                    break;
            }
            this.securitySuiteId = securitySuiteId;
            this.Compression = CompressionUse;
        }
        /// <summary>
        /// Leaves every field at its default (suite Zero, Unicast, NoCompression, both flags
        /// false), which readByte then overwrites field by field.
        /// </summary>
        public Security_Control_Byte()
        {
        }

        public static Security_Control_Byte readByte(byte b)
        {
            Security_Control_Byte SC = new Security_Control_Byte();
            if (Utility.TestBit(b, 7))
            {
                SC.Compression = EnumsKeyManagement.CompressionUse.UseCompresion;
            }
            else
            {
                SC.Compression = EnumsKeyManagement.CompressionUse.NoCompression;
            }
            if (Utility.TestBit(b, 6))
            {
                SC.keySet = EnumsKeyManagement.Key_Set.Broadcast;
            }
            else
            {
                SC.keySet = EnumsKeyManagement.Key_Set.Unicast;
            }
            if (Utility.TestBit(b, 5))
            {
                SC.E = true;
            }
            else
            {
                SC.E = false;
            }
            if (Utility.TestBit(b, 4))
            {
                SC.A = true;
            }
            else
            {
                SC.A = false;
            }

            // The nibble is cast with no range check, so values 4 to 15 give a Security_Suite_Id
            // outside the four named members.
            SC.securitySuiteId = (EnumsKeyManagement.Security_Suite_Id)(Utility.GetLowerNibble(b));

            return SC;

        }

        /// <summary>
        /// Starts from the suite id's lower nibble, then sets or clears positions 4 to 7 one at a
        /// time. A keySet or Compression value outside the named members matches no case and leaves
        /// its position as it was.
        /// </summary>
        public byte toByte()
        {


            byte SCByte = 0;
            SCByte |= Utility.GetLowerNibble((byte)securitySuiteId);

            if (A)
            {
                SCByte = Utility.SetBit(SCByte, 4);
            }
            else
            {
                SCByte = Utility.ClearBit(SCByte, 4);
            }
            if (E)
            {
                SCByte = Utility.SetBit(SCByte, 5);
            }
            else
            {
                SCByte = Utility.ClearBit(SCByte, 5);
            }
            switch (keySet)
            {
                case EnumsKeyManagement.Key_Set.Unicast:
                    SCByte = Utility.ClearBit(SCByte, 6);
                    break;
                case EnumsKeyManagement.Key_Set.Broadcast:
                    SCByte = Utility.SetBit(SCByte, 6);
                    break;
            }
            switch (Compression)
            {
                case EnumsKeyManagement.CompressionUse.NoCompression:
                    SCByte = Utility.ClearBit(SCByte, 7);
                    break;
                case EnumsKeyManagement.CompressionUse.UseCompresion:
                    SCByte = Utility.SetBit(SCByte, 7);
                    break;
            }

            return SCByte;
        }
    }
}
