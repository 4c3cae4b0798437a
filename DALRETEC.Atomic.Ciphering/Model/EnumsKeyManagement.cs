/*
 * Groups the enums for security settings that Security_Control_Byte and
 * Additional_Authenticated_Data switch on.
 */
namespace DALRETEC.Atomic.Ciphering.Model
{
    public class EnumsKeyManagement
    {
        /// <summary>
        /// Cast directly into the low nibble of the control byte, so its numbers matter.
        /// </summary>
        public enum Security_Suite_Id
        {
            Zero = 0,
            One = 1,
            Two = 2,
            Three = 3,
        }
        public enum Key_Set
        {
            Unicast =0,
            Broadcast =1
        }
        public enum SecurityType
        {
            NoSecurity =0,
            EncryptionOnly =1,
            AuthenticationOnly =2,
            AuthenticatedEncryption =3,
        }

        public enum CompressionUse
        {
            NoCompression = 0,
            UseCompresion = 1,
        }
    }
}
