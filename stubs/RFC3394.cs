// Stand-in for the RFC3394 key wrap library: KeyWrapAlgorithm.WrapKey and UnwrapKey, done by BouncyCastle's AesWrapEngine.
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;

namespace RFC3394
{
    public static class KeyWrapAlgorithm
    {
        public static byte[] WrapKey(byte[] kek, byte[] plaintext)
        {
            AesWrapEngine engine = new AesWrapEngine();
            engine.Init(true, new KeyParameter(kek));
            return engine.Wrap(plaintext, 0, plaintext.Length);
        }

        /// <summary>
        /// Throws InvalidCipherTextException when the integrity check fails.
        /// </summary>
        public static byte[] UnwrapKey(byte[] kek, byte[] ciphertext)
        {
            AesWrapEngine engine = new AesWrapEngine();
            engine.Init(false, new KeyParameter(kek));
            return engine.Unwrap(ciphertext, 0, ciphertext.Length);
        }
    }
}
