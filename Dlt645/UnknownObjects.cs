/*
 * Fallback for identifiers that are not listed: keeps the string made from the decoded bytes as
 * its value, with no parsing, and returns it unchanged from ToString.
 */
using Contracts;
using System.Collections.Generic;

namespace Dlt645
{
    public class UnknownObjects
    {
        /// <summary>
        /// R
        /// </summary>
        public string val { get; set; }

        public static UnknownObjects fillByBytes(List<byte> bytes)
        {
            var rt = new UnknownObjects();

            var convert = Utility.ConvertToHexStringWithout(bytes.ToArray());

            rt.val = convert;

            return rt;
        }

        public override string ToString()
        {
            return this.val;
        }
    }
}
