/*
 * Holds a time of day as four byte fields (hour, minute, second, hundredths), each paired with a
 * nullable status. NOTSPECIFIED marks a wildcard and null means the field was never set. Instances
 * come from the DateTime constructor, the Set_ methods, FillByStringBytes reading four raw bytes,
 * or ParseWildCarded reading the semicolon text that ToString produces. toDATA turns the state
 * into a length byte plus four field bytes, writing 0xFF for wildcards, while toTLV wraps the
 * ToString text instead. isItReasonableHardCoded range-checks the stored values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
namespace Contracts
{
    /*Assumptionوب که همه خصوصیات وقت و تاریخ رو داده شده است.چون دو کلاس تاریخ و وقت به این شکل هست که بیت هم استتوس دارند و هم مقدار داشتند به همین علت ما در خروجی تلفیقی اول استتوس وقت و بعد مقدار وقت را پر میکنیم.در آن زمان که بتوان مقدار وقت را پرنمود انرا پر و مقدار استتوس بروز رسانی میشود*/
    public class HE_Time : IClassId
    {
        /// <summary>
        /// if it is NOTSPECIFIED hour must be null
        /// </summary>
        public enum HourStatus
        {
            NORMAL = 0,
            NOTSPECIFIED = 255
        }
        /// <summary>
        /// if it is NOTSPECIFIED minute must be null
        /// </summary>
        public enum MinuteStatus
        {
            NORMAL = 0,
            NOTSPECIFIED = 255
        }
        /// <summary>
        /// if it is NOTSPECIFIED second must be null
        /// </summary>
        public enum SecondStatus
        {
            NORMAL = 0,
            NOTSPECIFIED = 255
        }
        /// <summary>
        /// if it is NOTSPECIFIED hundredths_of_second must be null
        /// </summary>
        public enum HundredthsOfSecondStatus
        {
            NORMAL = 0,
            NOTSPECIFIED = 255
        }
        /// <summary>
        /// Each status is null until something sets it. The value branches of FillByStringBytes and
        /// ParseWildCarded store a value without touching its status, so a value can sit beside a
        /// null status, and toDATA treats that like NORMAL.
        /// </summary>
        private HourStatus? hourStatus;
        private MinuteStatus? minuteStatus;
        private SecondStatus? secondStatus;
        private HundredthsOfSecondStatus? hundredthsOfSecondStatus;
        /// <summary>
        /// Raw field values. A value is null when unset, or when a parser marked the field
        /// NOTSPECIFIED instead of storing it.
        /// </summary>
        private byte? hour;
        private byte? minute;
        private byte? second;
        private byte? hundredths_of_second;
        /// <summary>
        /// ;no need to separator
        /// </summary>
        public const byte lENGTH_TIME = 4;
        
        private const string TimeSeperator = ":";
        private string _valForMdm;
       /// <summary>
       /// Changes only the status. Setting NOTSPECIFIED leaves any stored hour in place, but toDATA
       /// then writes 0xFF instead of it. The other status setters behave the same way.
       /// </summary>
       public void Set_hourStatus(HourStatus hs)
       {
          
            hourStatus = hs;
        }
        public void Set_minuteStatus(MinuteStatus ms)
        {
           
            minuteStatus = ms;
        }
        public void Set_secondStatus(SecondStatus ss)
        {
            secondStatus = ss;
        }
        public void Set_HundredthsOfSecondStatus(HundredthsOfSecondStatus hs)
        {
            hundredthsOfSecondStatus = hs;
        }
        /// <summary>
        /// Storing a value always marks its field NORMAL, so toDATA will emit the value. The same
        /// holds for the other three value setters.
        /// </summary>
        public void Set_Hour(byte H)
        {
            hour = H;
            hourStatus = HourStatus.NORMAL;
        }
        public void Set_Minute(byte M)
        {
            minute = M;
            minuteStatus = MinuteStatus.NORMAL;
        }
        public void Set_Second(byte s)
        {
            second = s;
            secondStatus = SecondStatus.NORMAL;
        }
        public void Set_HundredthsOfSecond(byte hofs)
        {
            hundredths_of_second = hofs;
            hundredthsOfSecondStatus = HundredthsOfSecondStatus.NORMAL;
        }
        /// <summary>
        /// Leaves every value and status null, so ToString returns an empty string and toDATA
        /// throws unless an hour is set first.
        /// </summary>
        public HE_Time()
        {
            //all should be set nothing
            IntializeToNothing();
        }
        /// <summary>
        /// in this one, constructor status and values must be equal
        /// </summary>
        /// <param name="time"></param>
        /// <param name="hourStatus"></param>
        /// <param name="minuteStatus"></param>
        /// <param name="SecondStatus"></param>
        /// <param name="hundredthsOfSecondStatus"></param>
        public HE_Time(DateTime time, HourStatus hourStatus,
        MinuteStatus minuteStatus, SecondStatus SecondStatus, HundredthsOfSecondStatus hundredthsOfSecondStatus)
        {
            try
            {
                // Statuses come from the arguments, not from the time, so a NOTSPECIFIED status
                // still keeps the DateTime's value, which toDATA then replaces with 0xFF.
                this.hourStatus = hourStatus;
                this.minuteStatus = minuteStatus;
                this.secondStatus = SecondStatus;
                this.hundredthsOfSecondStatus = hundredthsOfSecondStatus;
                hour = (byte)time.Hour;
                minute = (byte)time.Minute;
                second = (byte)time.Second;
                // Integer division truncates milliseconds to hundredths, for example 987 ms
                // becomes 98.
                hundredths_of_second = (byte)(time.Millisecond / 10);
            }
            catch (Exception)
            {

                throw;
            }
        }
        /// <summary>
        /// this fills according to data, there is not format datetime just a string of bytes because 
        /// in some definitions , such as calender exceptions this does not need time and some need 
        /// someway to show that time not as integer of several bytes, we use octet string
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static HE_Time FillByStringBytes(string s)
        {
            // Starts all-null, so each field below ends either with a value and a null status, or
            // with a NOTSPECIFIED status and a null value.
            HE_Time result = new HE_Time();
            // Only the first four bytes are read. Extra bytes are ignored, and fewer than four
            // makes the indexing throw ArgumentOutOfRangeException.
            List<byte> allBytes = Utility.FillBytesByHexString(s);
            var i0 = allBytes[0];
            var i1 = allBytes[1];
            var i2 = allBytes[2];
            var i3 = allBytes[3];
            // 0xFF in any position is the wildcard, and every other byte is stored as is, even
            // out-of-range ones such as 99 for the hour. For example, bytes 0C FF 1E FF give hour
            // 12, a minute wildcard, second 30 and a hundredths wildcard.
            switch (i0)
            {
                case 0xFF:
                    result.hourStatus = HourStatus.NOTSPECIFIED;
                    break;
                default:
                    result.hour = i0;
                    break;
            }
            switch (i1)
            {
                case 0xFF:
                    result.minuteStatus = MinuteStatus.NOTSPECIFIED;
                    break;
                default:
                    result.minute = i1;
                    break;
            }
            switch (i2)
            {
                case 0xFF:
                    result.secondStatus = SecondStatus.NOTSPECIFIED;
                    break;
                default:
                    result.second = i2;
                    break;
            }
            switch (i3)
            {
                case 0xFF:
                    result.hundredthsOfSecondStatus = HundredthsOfSecondStatus.NOTSPECIFIED;
                    break;
                default:
                    result.hundredths_of_second = i3;
                    break;
            }
            return result;

        }
        /// <summary>
        /// Builds five bytes: the length 4, then hour, minute, second and hundredths. A
        /// NOTSPECIFIED status yields 0xFF, and NORMAL or a null status yields the stored value, so
        /// 13:05:07.42 gives 4, 13, 5, 7, 42.
        /// </summary>
        public List<byte> toDATA()
        {
            try
            {
                byte bHour, bMinute, bSeconds, bHundreth_Of_Secons;
                switch (hourStatus)
                {
                    case HourStatus.NORMAL:
                        // Value throws InvalidOperationException when the hour is null, so a
                        // NORMAL or unset status needs a stored hour. The same applies to minute
                        // and second below.
                        bHour = this.hour.Value;
                        break;
                    case HourStatus.NOTSPECIFIED:
                        bHour = 0xFF;
                        break;
                    default:
                        bHour = this.hour.Value;
                        break;
                }
                switch (minuteStatus)
                {
                    case MinuteStatus.NORMAL:
                        bMinute = this.minute.Value;
                        break;
                    case MinuteStatus.NOTSPECIFIED:
                        bMinute = 0xFF;
                        break;
                    default:
                        bMinute = this.minute.Value;
                        break;
                }
                switch (secondStatus)
                {
                    case SecondStatus.NORMAL:
                        bSeconds = this.second.Value;
                        break;
                    case SecondStatus.NOTSPECIFIED:
                        bSeconds = 0xFF;
                        break;
                    default:
                        bSeconds = this.second.Value;
                        break;
                }
                switch (hundredthsOfSecondStatus)
                {
                    case HundredthsOfSecondStatus.NORMAL:
                        bHundreth_Of_Secons = this.hundredths_of_second.Value;
                        break;
                    case HundredthsOfSecondStatus.NOTSPECIFIED:
                        bHundreth_Of_Secons = 0xFF;
                        break;
                    default:
                        // Unlike the other three fields, a null status with no stored hundredths
                        // falls back to 0 instead of throwing.
                        bHundreth_Of_Secons = (this.hundredths_of_second.HasValue) ? this.hundredths_of_second.Value : (byte)0;
                        break;
                }
                //order of bytes data
                // Hour,minute,seconds,Hundreth Of Seconds
                List<byte> result = new List<byte>();
                result.Add(lENGTH_TIME);
                result.Add(bHour);
                result.Add(bMinute);
                result.Add(bSeconds);
                result.Add(bHundreth_Of_Secons);
                return result;
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Reads segments such as hour=13;minuteStatus=NOTSPECIFIED; so that ToString output parses
        /// back. Segments without '=' or with unknown names are skipped, and a later segment
        /// overwrites an earlier one for the same field.
        /// </summary>
        public static HE_Time ParseWildCarded(string p)
        {
            try
            {
                HE_Time hEmdmHolidayExceptions = new HE_Time();
                // Upper-casing the whole input makes names and enum values match regardless of
                // case. Names are not trimmed per segment, so a segment like "hour =12" is
                // skipped.
                string[] parameters = p.Trim().ToUpper().Split(';');
                foreach (var item in parameters)
                {
                    if (item.Contains("="))
                    {
                        string Parameter = item.Split('=')[0].ToUpper();
                        // Only the text between the first and second '=' is taken as the value.
                        string Value = item.Split('=')[1].ToUpper();
                        if (Parameter == "HOUR")
                        {
                            // 0XFF becomes NOTSPECIFIED, and so does any text whose digits do not
                            // form a byte: "1A3" keeps 13, while "FF" or "300" fail TryParse. A
                            // parsed hour leaves hourStatus as it was.
                            var hourString = Value == "0XFF" ? "" : Regex.Replace(Value, "[^0-9]", "");
                            byte hour = 0;
                            if (byte.TryParse(hourString, out hour))
                            {
                                hEmdmHolidayExceptions.hour = hour;
                            }
                            else
                            {
                                hEmdmHolidayExceptions.hourStatus = HourStatus.NOTSPECIFIED;
                            }
                        }
                        else if (Parameter == "HOURSTATUS")
                        {
                            // Enum.Parse accepts the names NORMAL and NOTSPECIFIED or numeric text
                            // such as 255. Any other name throws ArgumentException, which the
                            // catch rethrows.
                            hEmdmHolidayExceptions.hourStatus = (HourStatus)Enum.Parse(typeof(HourStatus), Value);
                        }
                        else if (Parameter == "MINUTE")
                        {
                            // Same rules as HOUR, applied to the minute.
                            var hourString = Value == "0XFF" ? "" : Regex.Replace(Value, "[^0-9]", "");
                            byte minute = 0;
                            if (byte.TryParse(hourString, out minute))
                            {
                                hEmdmHolidayExceptions.minute = minute;
                            }
                            else
                            {
                                hEmdmHolidayExceptions.minuteStatus = MinuteStatus.NOTSPECIFIED;
                            }
                        }
                        else if (Parameter == "MINUTESTATUS")
                        {
                            hEmdmHolidayExceptions.minuteStatus = (MinuteStatus)Enum.Parse(typeof(MinuteStatus), Value);
                        }
                        else if (Parameter == "SECOND")
                        {
                            var hourString = Value == "0XFF" ? "" : Regex.Replace(Value, "[^0-9]", "");
                            byte second = 0;
                            if (byte.TryParse(hourString, out second))
                            {
                                hEmdmHolidayExceptions.second = second;
                            }
                            else
                            {
                                hEmdmHolidayExceptions.secondStatus = SecondStatus.NOTSPECIFIED;
                            }
                        }
                        else if (Parameter == "SECONDSTATUS")
                        {
                            hEmdmHolidayExceptions.secondStatus = (SecondStatus)Enum.Parse(typeof(SecondStatus), Value);
                        }
                        else if (Parameter == "HUNDREDTHSOFSECOND")
                        {
                            var hourString = Value == "0XFF" ? "" : Regex.Replace(Value, "[^0-9]", "");
                            byte hundredthsofsecond = 0;
                            if (byte.TryParse(hourString, out hundredthsofsecond))
                            {
                                hEmdmHolidayExceptions.hundredths_of_second = hundredthsofsecond;
                            }
                            else
                            {
                                hEmdmHolidayExceptions.hundredthsOfSecondStatus = HundredthsOfSecondStatus.NOTSPECIFIED;
                            }
                        }
                        else if (Parameter == "HUNDREDTHSOFSECONDSTATUS")
                        {
                            hEmdmHolidayExceptions.hundredthsOfSecondStatus = (HundredthsOfSecondStatus)Enum.Parse(typeof(HundredthsOfSecondStatus), Value);
                        }
                    }
                }
                return hEmdmHolidayExceptions;
            }
            catch (Exception)
            {

                throw;
            }
        }
        
        private void IntializeToNothing()
        {

            this.hour = null;
            this.hourStatus = null;
            this.minute = null;
            this.minuteStatus = null;
            this.second = null;
            this.secondStatus = null;
            this.hundredths_of_second = null;
            this.hundredthsOfSecondStatus = null;
        }
        /// <summary>
        /// fills only it has value
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Writes each field's status and then its value, in hour, minute, second, hundredths
            // order, skipping nulls. For example, 13:05 with NORMAL statuses starts
            // hourStatus=NORMAL;hour=13;minuteStatus=NORMAL;minute=5;
            StringBuilder sb = new StringBuilder();
            if (hourStatus.HasValue)
                sb.Append("hourStatus=" + hourStatus.ToString() + ";");
            if (hour.HasValue)
                sb.Append("hour=" + hour.ToString() + ";");
            if (minuteStatus.HasValue)
                sb.Append("minuteStatus=" + minuteStatus.ToString() + ";");
            if (minute.HasValue)
                sb.Append("minute=" + minute.ToString() + ";");
            if (secondStatus.HasValue)
                sb.Append("secondStatus=" + secondStatus.ToString() + ";");
            if (second.HasValue)
                sb.Append("second=" + second.ToString() + ";");
            if (hundredthsOfSecondStatus.HasValue)
                sb.Append("HundredthsOfsecondStatus=" + hundredthsOfSecondStatus.ToString() + ";");
            if (hundredths_of_second.HasValue)
                sb.Append("HundredthsOfsecond=" + hundredths_of_second.ToString() + ";");
            return sb.ToString();
        }

        public TLV toTLV()
        {
            try
            {
                // Passes the ToString text, not the toDATA bytes, as an octet string tagged with
                // the Time reading type. An unset instance passes an empty string.
                return new TLV(Data_Formats.Data.octet_string, 0, ToString(), TLV.ReadingType_HE_MDM.Time);

            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Plain get and set over _valForMdm. No other member here reads or writes it.
        /// </summary>
        public string valForMdm
        {
            get
            {
                return _valForMdm;
            }
            set
            {
                _valForMdm = value;
            }
        }

        /// <summary>
        /// A lifted comparison against null is false, so unset fields pass. Bounds are inclusive
        /// for hour (24), minute (60) and second (60), while hundredths must be below 100. A stored
        /// 255 fails, but a NOTSPECIFIED status with a null value passes.
        /// </summary>
        public bool isItReasonableHardCoded()
        {

             if ((int?)this.hour > 24)
                return false;
            if ((int?)this.minute > 60)
                return false;
            if ((int?)this.second > 60)
                return false;
            // For example, hour 24, minute 60 and hundredths 99 return true, while hundredths 100
            // returns false.
            if ((int?)this.hundredths_of_second >= 100)
                return false;
            else
                return true;
            

        }
    }
}
