/*
 * A global key whose key set, unicast or broadcast, is chosen by the caller; the key bytes are
 * stored as given.
 */
using DALRETEC.Atomic.Ciphering.Model;
using System.Collections.Generic;

namespace DALRETEC.Atomic.Ciphering.Model.Keys
{
    public class GlobalKey : Key
    {
        public GlobalKey(EnumsKeyManagement.Key_Set keySet, List<byte> encryptionKey)
        {
            this.keySet = keySet;
            this.encryptionKey = encryptionKey;
            this.gloOrDed = Key.GloOrDed.Global;
        }
    }
}
