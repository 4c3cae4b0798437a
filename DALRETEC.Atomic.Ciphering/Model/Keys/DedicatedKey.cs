/*
 * Represents a unicast dedicated key. It can also generate a new random 16-byte key from the
 * platform's cryptographic random number generator.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace DALRETEC.Atomic.Ciphering.Model.Keys
{
    public class DedicatedKey : Key
    {
        public const int KEY_SIZE = 16;
        /// <summary>
        /// The list is stored by reference, not copied, and key set and type are fixed whatever its
        /// length.
        /// </summary>
        public DedicatedKey(List<byte> encryptionKey)
        {
            this.encryptionKey = encryptionKey;
            this.keySet = EnumsKeyManagement.Key_Set.Unicast;
            this.gloOrDed = Key.GloOrDed.Dedicated;
        }

        public static List<byte> GenerateRandom() {
            byte[] eKey = new byte[KEY_SIZE];
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                random.GetBytes(eKey);
            }
            return (eKey.ToList<byte>());
        }
    }
}
