/*
 * Parses decoded bytes as a reading with three decimals and formats it back to text.
 */
using Contracts;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Dlt645
{
    /// <summary>
    /// bb-dd-cc
    /// </summary>
    public class Current
    {
        /// <summary>
        /// R
        /// </summary>
        public float val { get; set; }

        public static Current fillByBytes(List<byte> bytes)
        {
            var rt = new Current();

            var convert = Utility.ConvertToHexStringWithout(bytes.ToArray());

            // Needs six or more characters or Substring throws; "012345" becomes "012.345", parsed
            // as 12.345 under the invariant culture.
            rt.val = Convert.ToSingle(convert.Substring(0, 3) + "." + convert.Substring(3, 3), CultureInfo.InvariantCulture);

            return rt;
        }

        public override string ToString()
        {
            return $"{this.val:F3}";
        }
    }
}
