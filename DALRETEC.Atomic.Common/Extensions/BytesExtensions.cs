/*
 * Adds a toString extension that copies any byte sequence into an array and passes it to
 * Contracts.Utility.ConvertToHexStringWithout.
 */
using System.Collections.Generic;
using System.Linq;

namespace DALRETEC.Atomic.Common.Extensions
{
    public static class BytesExtensions
    {
        public static string toString(this IEnumerable<byte> bytes) =>
            Contracts.Utility.ConvertToHexStringWithout(bytes.ToArray());
    }
}
