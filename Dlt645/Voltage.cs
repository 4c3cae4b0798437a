/*
 * Parses decoded bytes as a voltage with one decimal and formats it back to text.
 */
using Contracts;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Dlt645
{
    /// <summary>
    /// 用2个字节表视1位小数
    /// </summary>
    public class Voltage
    {
        public float val { get; set; }

        public static Voltage fillByBytes(List<byte> bytes)
        {
            var rt = new Voltage();

            var convert = Utility.ConvertToHexStringWithout(bytes.ToArray());

            // Needs four or more characters or Substring throws; "2201" becomes "220.1", parsed as
            // 220.1 under the invariant culture.
            rt.val = Convert.ToSingle(convert.Substring(0, 3) + "." + convert.Substring(3, 1), CultureInfo.InvariantCulture);

            return rt;
        }

        public override string ToString()
        {
            return $"{this.val:F1}";
        }
    }
}
