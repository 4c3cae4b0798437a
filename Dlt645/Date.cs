using Contracts;
using System;
using System.Collections.Generic;

namespace Dlt645
{
    /// <summary>
    /// 日期
    /// 共4字节格式：YYMMDDWW
    /// </summary>
    public class Date
    {
        /// <summary>
        /// YYMMDD
        /// </summary>
        public DateTime dateTime { get; set; }

        /// <summary>
        /// Needs at least six hex digits: YYMMDD, with the week byte last and not read; the year is
        /// within 2000-2099. Invalid months or days throw.
        /// </summary>
        public static Date fillByBytes(List<byte> bytes)
        {
            var convert = Utility.ConvertToHexStringWithout(bytes.ToArray());

            int year = 2000 + Convert.ToInt32(convert.Substring(0, 2));
            byte month = Convert.ToByte(convert.Substring(2, 2));
            byte day = Convert.ToByte(convert.Substring(4, 2));

            var rt = new Date
            {
                dateTime = new DateTime(year, month, day)
            };

            return rt;
        }

        public override string ToString()
        {
            return this.dateTime.ToString("yyyy/MM/dd");
        }
    }
}
