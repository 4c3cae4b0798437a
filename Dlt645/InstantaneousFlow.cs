/*
 * Parses decoded bytes as an instantaneous flow with three decimals and formats it back to text.
 */
using Contracts;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Dlt645
{
    /// <summary>
    /// 瞬时流量
    /// </summary>
    public class InstantaneousFlow
    {
        /// <summary>
        /// R
        /// </summary>
        public float val { get; set; }

        public static InstantaneousFlow fillByBytes(List<byte> bytes)
        {
            var rt = new InstantaneousFlow();

            var convert = Utility.ConvertToHexStringWithout(bytes.ToArray());

            // Needs six or more characters or Substring throws; "123456" becomes "123.456", parsed
            // with the invariant culture so the point is always the separator.
            rt.val = Convert.ToSingle(convert.Substring(0, 3) + "." + convert.Substring(3, 3), CultureInfo.InvariantCulture);

            return rt;
        }

        public override string ToString()
        {
            return $"{this.val:F3}";
        }
    }
}
