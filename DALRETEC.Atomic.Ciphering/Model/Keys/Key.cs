/*
 * Fields shared by all keys: the key bytes, the key set they belong to, and whether the key is
 * global or dedicated.
 */
using System.Collections.Generic;

namespace DALRETEC.Atomic.Ciphering.Model.Keys
{
    public abstract class Key
    {
        public List<byte> encryptionKey;
        public EnumsKeyManagement.Key_Set keySet;
        public enum GloOrDed
        {
            Global, Dedicated
        }
        public Key.GloOrDed gloOrDed;
    }
}
