/*
 * Holds a date-time as twelve raw wire bytes and moves them between hex text and a length-prefixed
 * byte list without decoding or checking any field. FillByStringBytes fills the fields in order
 * from the decoded hex, and toDATA writes them back in the same order after a 0x0C prefix.
 */
using System.Collections.Generic;

namespace Contracts
{
    public class HE_Datetime
    {

        /// <summary>
        /// 0x8000 read as a short is -32768; unchecked lets the out-of-range literal compile.
        /// </summary>
        public const short Undefined_deviation = unchecked((short)0x8000);
        public const byte NOT_SPECIFIED_CLOCKSTATUS = 0xFF;

        const byte NOT_SPECIFIED_DAY_OF_WEEK = 0xFF;
        public const byte lENGTH_DATETIME = 0x0C;
        public const byte SUNDAY_DAY_OF_WEEK = 0x07;

        const string DateSeperator = "/";//date separaor
        const string TimeSeperator = ":";//time separator

        /// <summary>
        /// Year and deviation are each split into two bytes, high byte first in both the hex input
        /// and the byte list.
        /// </summary>
        public byte year_highbyte { get; set; }
        public byte year_lowbyte { get; set; }
        public byte month { get; set; }
        public byte day_of_month { get; set; }
        public byte day_of_week { get; set; }
        public byte hour { get; set; }
        public byte minute { get; set; }
        public byte second { get; set; }
        public byte hundredths_of_second { get; set; }
        public byte deviation_highbyte { get; set; }
        public byte deviation_lowbyte { get; set; }
        public byte clock_status { get; set; }

        public HE_Datetime()
        {


        }


        /// <summary>
        /// The decoded input must hold at least 12 bytes, starting at the year high byte with no
        /// length prefix. Extra bytes are ignored and no value is validated.
        /// </summary>
        public static HE_Datetime FillByStringBytes(string s)
        {
            HE_Datetime rvalue = new HE_Datetime();

            var ls= Utility.FillBytesByHexString(s);

            rvalue.year_highbyte = ls[0];
            rvalue.year_lowbyte = ls[1];
            rvalue.month = ls[2];
            rvalue.day_of_month = ls[3];
            rvalue.day_of_week = ls[4];

            rvalue.hour = ls[5];
            rvalue.minute = ls[6];
            rvalue.second = ls[7];
            rvalue.hundredths_of_second = ls[8];
            rvalue.deviation_highbyte = ls[9];
            rvalue.deviation_lowbyte = ls[10];
            rvalue.clock_status = ls[11];


            return rvalue;
        }

        public virtual List<byte> toDATA()
        {
            var listBytesForRValue = new List<byte>();
            // 0x0C, the value of lENGTH_DATETIME, counts the 12 bytes after it, so the list holds
            // 13 bytes; FillByStringBytes expects input without this prefix.
            listBytesForRValue.Add(0x0C);
            listBytesForRValue.Add(year_highbyte);
            listBytesForRValue.Add(year_lowbyte);
            listBytesForRValue.Add(month);
            listBytesForRValue.Add(day_of_month);
            listBytesForRValue.Add(day_of_week);
            listBytesForRValue.Add(hour);
            listBytesForRValue.Add(minute);
            listBytesForRValue.Add(second);
            listBytesForRValue.Add(hundredths_of_second);
            listBytesForRValue.Add(deviation_highbyte);
            listBytesForRValue.Add(deviation_lowbyte);
            listBytesForRValue.Add(clock_status);
            return listBytesForRValue;
        }
    }
}
