/*
 * Wraps AES-128 with zero padding. The instance methods encrypt and decrypt in the default CBC
 * mode with a caller-supplied IV. EncryptEcb encrypts each block independently in ECB mode. Both
 * instance methods share PerformCryptography, which streams the data through the given transform
 * and returns what was written.
 */
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace DALRETEC.Atomic.Ciphering.Libs
{
    public class Aes128
    {
        public byte[] Encrypt(byte[] data, byte[] key, byte[] iv)
        {
            using (Aes aes = Aes.Create())
            {
                aes.KeySize = 128;
                aes.BlockSize = 128;
                // Zero padding fills the input up to a multiple of 16 bytes, so a 20-byte input
                // encrypts to 32 bytes. Decrypt does not strip these zeros, so they come back as
                // part of the plaintext.
                aes.Padding = PaddingMode.Zeros;
                aes.Key = key;
                aes.IV = iv;

                using (var cryptoTransform = aes.CreateEncryptor(aes.Key, aes.IV))
                {
                    return PerformCryptography(data, cryptoTransform);
                }
            }
        }

        public static byte[] EncryptEcb( byte[] input, byte[] key )
        {
            AesManaged aes = new AesManaged
            {
                KeySize = 128,
                Key = key,
                BlockSize = 128,
                Mode = CipherMode.ECB,
                Padding = PaddingMode.Zeros,
                IV = new byte[16]

            };

            var decryptor = aes.CreateEncryptor(aes.Key,aes.IV);
            return decryptor.TransformFinalBlock(input , 0 , input.Length);
        }

        public byte[] Decrypt(byte[] data, byte[] key, byte[] iv)
        {
            using (Aes aes = Aes.Create())
            {
                aes.KeySize = 128;
                aes.BlockSize = 128;
                aes.Padding = PaddingMode.Zeros;
                aes.Key = key;
                aes.IV = iv;

                using (var cryptoTransform = aes.CreateDecryptor(aes.Key, aes.IV))
                {
                    return PerformCryptography(data, cryptoTransform);
                }
            }
        }

        private byte[] PerformCryptography(byte[] data, ICryptoTransform cryptoTransform)
        {
            using (var ms = new MemoryStream())
            {
                using (var cryptoStream = new CryptoStream(ms, cryptoTransform, CryptoStreamMode.Write))
                {
                    cryptoStream.Write(data, 0, data.Length);
                    cryptoStream.FlushFinalBlock();

                    return ms.ToArray();
                }
            }
        }
    }
}
