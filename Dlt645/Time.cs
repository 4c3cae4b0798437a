/*
 * Reads hours, minutes and seconds, two characters each, from the string made from the decoded
 * bytes.
 */
using Contracts;
using System;
using System.Collections.Generic;

namespace Dlt645
{
    class Time
    {
        public byte hh { get; set; }
        public byte mm { get; set; }

        public byte ss { get; set; }

        public static Time fillByBytes(List<byte> bytes)
        {
            var rt = new Time();

            var convert = Utility.ConvertToHexStringWithout(bytes.ToArray());

            // Each pair is parsed as a decimal number; "123045" gives 12, 30 and 45, and fewer
            // than six characters throws.
            rt.hh = Convert.ToByte(convert.Substring(0, 2));
            rt.mm = Convert.ToByte(convert.Substring(2, 2));
            rt.ss = Convert.ToByte(convert.Substring(4, 2));

            return rt;
        }

        public override string ToString()
        {
            // No zero padding, so 9, 5 and 3 print as "9:5:3".
            return this.hh.ToString() + ":" + this.mm.ToString() + ":" + this.ss.ToString();
        }
    }
}
