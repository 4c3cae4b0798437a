/*
 * Performs AES-GCM encryption through the CNG-backed AuthenticatedAesCng class and returns the
 * ciphertext with a tag cut to 12 bytes. GmacHash calls Encrypt with an empty plaintext, so the
 * tag covers only the authenticated data, giving a GMAC value. The two output classes carry
 * results to callers, and BouncyCastle.DecryptBouncy fills the decryption one.
 */
using Contracts;
using System.Security.Cryptography;
using System.IO;
using Security.Cryptography;
using System.Linq; // for tolist() method 

namespace DALRETEC.Atomic.Ciphering.Libs
{
    public class AES_GCM
    {

        /// <summary>
        /// Tag length in bytes; only this many leading bytes of the encryptor's full tag are kept.
        /// </summary>
        public const int TAG_LEN = 12;

        public AES_GCM_Encryption_Output Encrypt(byte[] P, byte[] A, byte[] IV, byte[] EK)
        {
            using (var algorithm = new AuthenticatedAesCng())
            {
                algorithm.Key = EK;
                algorithm.IV = IV;

                 algorithm.CngMode = CngChainingMode.Gcm; //force CngMode.Gcm here, so no need to call Initialize()
                 algorithm.AuthenticatedData  = A;

                using (var output = new MemoryStream())
                {
                    using (var encryptor = algorithm.CreateAuthenticatedEncryptor())
                    {
                        using (var cryptoStream = new CryptoStream(output, encryptor, CryptoStreamMode.Write))
                        {
                            cryptoStream.Write(P, 0, P.Length);
                            // Flushing completes the GCM computation, and the tag read below
                            // depends on it having finished.
                            cryptoStream.FlushFinalBlock();

                            var tag = encryptor.GetTag();

                            tag = tag.ToList().GetRange(0, TAG_LEN).ToArray();

                            // GCM adds no padding, so the ciphertext has the same length as P.
                            var result = output.ToArray();


                            return new AES_GCM_Encryption_Output()
                            {
                                CipheredBytes = result,
                                AuthenticationTag = tag
                            };
                        }

                    }
                }
            }


        }

        public byte[] GmacHash(byte[] input, byte[] IV, byte[] EK)
        {
            // With zero plaintext bytes the ciphertext is empty and only the tag is returned.
            return Encrypt(new byte[]{}, input, IV, EK).AuthenticationTag;
        }



    }

    public class AES_GCM_Encryption_Output
    {
        public byte[] CipheredBytes { get; set; }
        public byte[] AuthenticationTag { get; set; }
    }


    public class AES_GCM_Decryption_Output
    {
        public byte[] PlainBytes { get; set; }
        public bool Authentication_Result { get; set; }
    }
}
