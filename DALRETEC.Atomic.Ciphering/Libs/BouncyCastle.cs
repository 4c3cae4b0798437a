/*
 * Decrypts and checks AES-GCM data with BouncyCastle's GCM implementation, expecting a 96-bit tag.
 * The ciphertext and tag are joined into one buffer, because BouncyCastle's GCM reads the tag from
 * the end of its input during DoFinal. A call that returns always reports Authentication_Result
 * true; a tag mismatch shows up as an exception instead.
 */
using Org.BouncyCastle.Asn1.Nist;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Modes.Gcm;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;

namespace DALRETEC.Atomic.Ciphering.Libs
{
    public class BouncyCastle
    {
        /// <summary>
        /// 96 bits matches the 12-byte tag kept by AES_GCM.Encrypt, so T is expected to be 12 bytes
        /// long.
        /// </summary>
        private int TagBitSize = 96;
        /// <summary>
        /// Calls on the same object reuse this cipher, and each call re-initializes it with Init
        /// before use.
        /// </summary>
        private readonly GcmBlockCipher cipher = new GcmBlockCipher(new AesFastEngine(), new Tables8kGcmMultiplier());
        private KeyParameter keyParameter;

        public AES_GCM_Decryption_Output DecryptBouncy(byte[] A, byte[] IV, byte[] EK, byte[] C, byte[] T)
        {
            // the crypted text is C concatenated with the tag T
            try
            {
                List<byte> tmp = new List<byte>();
                tmp.AddRange(C);
                tmp.AddRange(T);
                var encryptedBytes = tmp.ToArray();

                if (encryptedBytes == null)
                {
                    return null;
                }

                using (MemoryStream decryptedStream = new MemoryStream(encryptedBytes))
                {
                    using (BinaryReader decryptedReader = new BinaryReader(decryptedStream))
                    {
                        byte[] associatedText = A;

                        keyParameter = new KeyParameter(EK);
                        byte[] plainBytes = null;

                        try
                        {
                            AeadParameters aeadParameters = new AeadParameters(keyParameter, TagBitSize, IV, associatedText);
                            keyParameter = null;
                            cipher.Init(false, aeadParameters);
                            // GetOutputSize subtracts the tag length, so 20 bytes of C plus 12 of
                            // T give a 20-byte buffer.
                            plainBytes = new byte[cipher.GetOutputSize(encryptedBytes.Length)];
                            var length = cipher.ProcessBytes(encryptedBytes, 0, encryptedBytes.Length, plainBytes, 0);
                            // DoFinal writes the remaining plaintext and compares the computed tag
                            // with T, throwing InvalidCipherTextException on a mismatch.
                            cipher.DoFinal(plainBytes, length);
                        }
                        catch (Exception exception)
                        {
                            // These three types are rewrapped as a plain Exception with a
                            // "Decryption Problem" message; anything else is rethrown unchanged.
                            if (exception is ArgumentException || exception is InvalidCipherTextException || exception is OverflowException)
                            {
                                throw new System.Exception("Decryption Problem: " + exception.Message);
                            }
                            throw;
                        }

                        return new AES_GCM_Decryption_Output
                        {
                            PlainBytes = plainBytes,
                            Authentication_Result=true
                        };
                    }
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }


    }
}
