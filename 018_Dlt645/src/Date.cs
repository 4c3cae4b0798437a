using Contracts;
using System;
using System.Collections.Generic;

namespace Dlt645
{
    /// <summary>
    /// 日期
    /// 共4字节格式：WWYYMMDD
    /// </summary>
    public class Date
    {
        /// <summary>
        /// YYMMDD
        /// </summary>
        public DateTime dateTime { get; set; }

        /// <summary>
        /// Needs at least eight hex digits. The first four become the year, so the leading week
        /// byte counts as the year's high digits. Invalid months or days throw.
        /// </summary>
        public static Date fillByBytes(List<byte> bytes)
        {
            var convert = Utility.ConvertToHexStringWithout(bytes.ToArray());

            int year = Convert.ToInt32(convert.Substring(0, 4));
            byte month = Convert.ToByte(convert.Substring(4, 2));
            byte day = Convert.ToByte(convert.Substring(6, 2));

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
