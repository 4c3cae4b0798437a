// Stand-in for the CLR Security library (namespace Security.Cryptography): AES-GCM encryption through AuthenticatedAesCng, done by BouncyCastle's GcmBlockCipher instead of Windows CNG.
using System;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;

namespace Security.Cryptography
{
    public enum CngChainingMode
    {
        Gcm
    }

    /// <summary>
    /// Only GCM is done, whatever CngMode is set to. The tag is the full 16 bytes; callers cut it.
    /// </summary>
    public class AuthenticatedAesCng : IDisposable
    {
        private const int TagBitSize = 128;

        public byte[] Key { get; set; }

        public byte[] IV { get; set; }

        public CngChainingMode CngMode { get; set; }

        public byte[] AuthenticatedData { get; set; }

        public AuthenticatedAesEncryptor CreateAuthenticatedEncryptor()
        {
            GcmBlockCipher cipher = new GcmBlockCipher(new AesEngine());
            cipher.Init(true, new AeadParameters(new KeyParameter(Key), TagBitSize, IV, AuthenticatedData));
            return new AuthenticatedAesEncryptor(cipher);
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Takes whole 16-byte blocks from CryptoStream and the rest in TransformFinalBlock; the tag
    /// is ready for GetTag only after TransformFinalBlock.
    /// </summary>
    public class AuthenticatedAesEncryptor : ICryptoTransform
    {
        private const int BlockSize = 16;

        private readonly GcmBlockCipher cipher;
        private byte[] tag;

        internal AuthenticatedAesEncryptor(GcmBlockCipher cipher)
        {
            this.cipher = cipher;
        }

        public int InputBlockSize => BlockSize;

        public int OutputBlockSize => BlockSize;

        public bool CanTransformMultipleBlocks => true;

        public bool CanReuseTransform => false;

        public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
        {
            // Whole blocks in, so the cipher holds nothing back and gives out as many bytes.
            return cipher.ProcessBytes(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
        }

        public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
        {
            byte[] output = new byte[cipher.GetOutputSize(inputCount)];
            int length = cipher.ProcessBytes(inputBuffer, inputOffset, inputCount, output, 0);
            length += cipher.DoFinal(output, length);
            // DoFinal puts the tag after the ciphertext; it is kept for GetTag, not returned.
            tag = cipher.GetMac();
            byte[] cipherText = new byte[length - tag.Length];
            Array.Copy(output, cipherText, cipherText.Length);
            return cipherText;
        }

        public byte[] GetTag()
        {
            return tag;
        }

        public void Dispose()
        {
        }
    }
}
