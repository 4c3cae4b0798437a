/*
 * Builds a GCM initialization vector by joining the bytes parsed from a hex system-title string
 * with the four big-endian bytes of an invocation counter. The two overloads differ only in where
 * that string comes from: a server system title object or a direct argument.
 */
using DALRETEC.Atomic.Common.Specifications.Base.Meter;
using Contracts;
using System.Collections.Generic;

namespace DALRETEC.Atomic.Ciphering.AesGcmManagement
{
    public class InitializationVector
    {
        public static List<byte> generate(ServerSystemTitle serverSystemTitle, InvocationCounter invocationCounter)
        {
            List<byte> IV = new List<byte>();
            IV.AddRange(Utility.FillBytesByHexString(serverSystemTitle.getServerSystemTitle().sysT));
            IV.AddRange((invocationCounter.toByteList()));
            return IV;
        }
        public static List<byte> generate(InvocationCounter invocationCounter, string sysT)
        {
            List<byte> IV = new List<byte>();
            IV.AddRange(Utility.FillBytesByHexString(sysT));
            IV.AddRange((invocationCounter.toByteList()));
            return IV;
        }
    }
}
