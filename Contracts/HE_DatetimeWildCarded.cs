/*
 * Holds a date-time in which each field may be a real value, a wildcard, or an out-of-range mark,
 * and converts it between three forms. Parse and ToString handle semicolon-separated key=value
 * text, FillByStringBytes reads a hex string of 12 wire bytes, and toDATA writes a 13-byte list
 * with a length prefix. Each field is kept as a nullable value plus a nullable status, filled only
 * through the Set_ methods, so a field can have a value, a status, both, or neither. The encoders
 * look at the status first and fall back to the value, writing 0xFF (0x80 0x00 for deviation)
 * where nothing is known. The status setters clear the HasShortValue flag, which decides whether
 * shortValue prints anything, while toTLV wraps the ToString text and tags it with the calendar
 * kind that Parse records.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

using System.Text;
using System.Text.RegularExpressions;

using System.Linq;


namespace Contracts
{
    /// <summary>
    /// DataType CLASS_HE_Date, which is a standard date-time.
    /// </summary>
    public class HE_DatetimeWildCarded
    {
        /// <summary>
        /// Each date and time field is a pair of a nullable status and a nullable value. When both
        /// are null the field was never set, and toDATA writes 0xFF for it, except for hundredths
        /// of second, which it writes as 0.
        /// </summary>
        private YearStatus? yearStatusWild;

        /// <summary>
        /// Year is held as one 16-bit number, not as its two wire bytes. toDATA splits it and
        /// FillByStringBytes joins it, both in big-endian order.
        /// </summary>
        private ushort? YearWild;
        
        private MonthStatus? monthStatusWild;
        
        private byte? MonthWild;
        
        private DayOfMonthStatus? dayOfMonthStatusWild;

        private byte? DayOfMonthWild;

        private DayOFWeekStatus? dayOFWeekStatusWild;

        private byte? DayofWeekWild;

        private DeviationStatus? deviationStatusWild;
        
        /// <summary>
        /// Signed offset in minutes. The wire marker 0x80 0x00 is kept as a status, not as a value,
        /// when it is decoded.
        /// </summary>
        private Int16? deviationWild;

        
        private HourStatus? hourStatusWild;

        private byte? HourWild;

        private MinuteStatus? minuteStatusWild;


        private byte? MinuteWild;


        private SecondStatus? secondStatusWild;

        private byte? SecondWild;
        
        private HundredthsOfSecondStatus? hundredthsOfSecondStatusWild;

        private byte? HundredthsOfSecondWild;

        /// <summary>
        /// A single enum value rather than a bit register, so only one clock flag can be held at a
        /// time.
        /// </summary>
        private ClockStatusEnum? clockStatusEnumWild;


        /// <summary>
        /// The shared 0xFF byte. Every not-specified single-byte field and both year bytes are
        /// written with it, not only day of week.
        /// </summary>
        const byte NOT_SPECIFIED_DAY_OF_WEEK = 0xFF;
        /// <summary>
        /// -32768 has the same bit pattern, 0x80 0x00, that toDATA and FillByStringBytes use as the
        /// deviation not-specified marker.
        /// </summary>
        const Int16 Undefined_deviation = -32768;
        const byte Undefined_ClockStatus = 0x00;
        /// <summary>
        /// First byte of toDATA's list. It counts the 12 bytes that follow, so the whole list is 13
        /// bytes long.
        /// </summary>
        const byte lENGTH_DATETIME = 12;
        const byte SUNDAY_DAY_OF_WEEK = 7;

        private string _valForMdm;


        // short representation of date time
        public string shortValue()
        {
            try
            {
                // Returns an empty string once any year, month, day-of-month, hour, minute, second
                // or hundredths status other than NORMAL has been set, because those setters clear
                // HasShortValue.
                if (this.HasShortValue)
                {
                  
                    StringBuilder stb = new StringBuilder();
                    // Missing values print as letter placeholders. A value set only for month 5
                    // and minute 3 gives "YYYY/05/DD hh:03:ss".
                    stb.Append(this.YearWild.HasValue ? this.YearWild.Value.ToString("0000") : "YYYY");
                    stb.Append("/");
                    stb.Append(this.MonthWild.HasValue ? this.MonthWild.Value.ToString("00") : "MM");
                    stb.Append("/");
                    stb.Append(this.DayOfMonthWild.HasValue ? this.DayOfMonthWild.Value.ToString("00") : "DD");
                    stb.Append(" ");
                    stb.Append(this.HourWild.HasValue ? this.HourWild.Value.ToString("00") : "hh");
                    stb.Append(":");
                    stb.Append(this.MinuteWild.HasValue ? this.MinuteWild.Value.ToString("00") : "mm");
                    stb.Append(":");
                    stb.Append(this.SecondWild.HasValue ? this.SecondWild.Value.ToString("00") : "ss");
                    // Hundredths are printed only when present, as three digits after a colon and
                    // multiplied by ten, so 45 becomes ":450".
                    if (this.HundredthsOfSecondWild.HasValue)
                    {
                        stb.Append(":");
                        stb.Append((this.HundredthsOfSecondWild.Value * 10).ToString("000")); // hundethofsecond
                    }
                    return stb.ToString();
                }

                return string.Empty;

            }
            catch (Exception ex)
            {
                // Any exception raised while formatting becomes returned text and is not rethrown,
                // so every call yields a string.
                return "Unknown datetime format " + ex.Message;
            }





        }


        /// <summary>
        /// The status numbers mirror the wire bytes. OUT_OF_RANGE_HE is 256, one past any byte, so
        /// it can never equal a real byte; for that status toDATA writes the stored value or 0xFF
        /// instead.
        /// </summary>
        public enum DayOFWeekStatus
        {
            NORMAL=0,
            NOTSPECIFIED = 255,// 0xFF,
            OUT_OF_RANGE_HE = 256
        }
        /// <summary>
        /// toDATA writes 0xFD and 0xFE as those same bytes, and FillByStringBytes maps them back to
        /// these two statuses.
        /// </summary>
        public enum DayOfMonthStatus
        {
            NORMAL=0,
            SECONDLASTDAYOFMONTH = 253,// 0xFD,
            LASTDAYOFMONTH = 254,//0xFE
            NOTSPECIFIED = 255,//0xFF
            OUT_OF_RANGE_HE = 256
        }
        /// <summary>
        /// NOTSPECIFIED is 32768, the unsigned reading of the 0x8000 marker. toDATA writes the
        /// marker bytes 0x80 0x00 explicitly and does not use this number.
        /// </summary>
        public enum DeviationStatus
        {
            NORMAL = 0,
            NOTSPECIFIED = 32768,//0x8000
        }
        public enum HundredthsOfSecondStatus
        {
            NORMAL=0,
            NOTSPECIFIED = 255,//0xFF
            OUT_OF_RANGE_HE = 256
        }
        public enum HourStatus
        {
            NORMAL=0,
            NOTSPECIFIED = 255,//0xFF
            OUT_OF_RANGE_HE = 256
        }
        public enum MinuteStatus
        {
            NORMAL=0,
            NOTSPECIFIED = 255,//0xFF
            OUT_OF_RANGE_HE = 256
        }
        /// <summary>
        /// The two daylight-savings statuses occupy the month byte itself, as 0xFD and 0xFE, in
        /// place of a month number.
        /// </summary>
        public enum MonthStatus
        {
            NORMAL=0,
            DAYLIGHTSAVINGSEND = 253,//0xFD,
            DAYLIGHTSAVINGSBEGIN = 254,//0xFE,
            NOTSPECIFIED = 255,//0xFF
            OUT_OF_RANGE_HE = 256

        }
        
        public enum SecondStatus
        {
            NORMAL=0,
            NOTSPECIFIED = 255,//0xFF
            OUT_OF_RANGE_HE = 256
        }
        /// <summary>
        /// Sized for the two-byte year. NOTSPECIFIED is 0xFFFF and OUT_OF_RANGE_HE is 0x10000, one
        /// past any 16-bit value.
        /// </summary>
        public enum YearStatus
        {

            NORMAL=0,
            NOTSPECIFIED = 0xFFFF,
            OUT_OF_RANGE_HE=0x10000
        }

        /// <summary>
        /// Calendar kind, Gregorian on a new instance and set by Parse from its argument. It
        /// selects the Jalali clock-status rule in Parse and the reading type in toTLV.
        /// </summary>
        public GregorianJalali gregorianJalali { get; set; }
        public enum GregorianJalali
        {
            Gregorian = 0,
            Jalali = 1,
        }
        /// <summary>
        /// Starts true and is set to false by the year, month, day-of-month, hour, minute, second
        /// and hundredths status setters whenever the status is not NORMAL. Within this class only
        /// intializeToNothing sets it back to true, so a later NORMAL status does not restore it.
        /// </summary>
        public bool HasShortValue = true;

        public HE_DatetimeWildCarded()
        {
            intializeToNothing();
        }

        /// <summary>
        /// Range check on the date part only; hour, minute, second and deviation are not examined.
        /// A comparison against a null nullable is false, so an unset field passes: an unset month
        /// is accepted, while month 0 or 13 fails. FillByStringBytes stores a month byte of 0 as a
        /// value, and this check then rejects it.
        /// </summary>
        public bool isItReasonableHardCoded()
        {

            if (this.DayOfMonthWild == 0 || this.DayOfMonthWild > 31 || this.dayOfMonthStatusWild == DayOfMonthStatus.OUT_OF_RANGE_HE)
                return false;
            // Day of week 0 passes here; only values above 7 fail.
            if (this.DayofWeekWild > 7 || this.dayOFWeekStatusWild == DayOFWeekStatus.OUT_OF_RANGE_HE)
                return false;


            if (this.MonthWild == 0 || this.MonthWild > 12 || this.monthStatusWild == MonthStatus.OUT_OF_RANGE_HE)
                return false;
            // Year has only a zero check and no upper bound.
            if (this.YearWild == 0 || this.yearStatusWild == YearStatus.OUT_OF_RANGE_HE)
                return false;
            return true;
        }


        /// <summary>
        /// Status setters store the status and, for date and time fields other than day of week,
        /// clear HasShortValue when the status is not NORMAL. They leave the value untouched, so a
        /// field may hold both a value and a status.
        /// </summary>
        public void Set_yearStatus(HE_DatetimeWildCarded.YearStatus ys)
        {

            this.yearStatusWild = ys;
            if (ys != HE_DatetimeWildCarded.YearStatus.NORMAL)
                this.HasShortValue = false;
        }
        /// <summary>
        /// Value setters take the number as given, with no range check and no change to the status
        /// or to HasShortValue.
        /// </summary>
        public void Set_Year(ushort y)
        {
            YearWild = y;
           
         }
        public void Set_monthStatus(HE_DatetimeWildCarded.MonthStatus ms)
        {

            this.monthStatusWild = ms;

            if (ms != HE_DatetimeWildCarded.MonthStatus.NORMAL)
                this.HasShortValue = false;
        }
        
        public void Set_Month(byte M)
        {
            MonthWild = M;
        }


        public void Set_dayOfMonthStatus(HE_DatetimeWildCarded.DayOfMonthStatus ds)
        {
            this.dayOfMonthStatusWild = ds;
            if (ds != HE_DatetimeWildCarded.DayOfMonthStatus.NORMAL)
                this.HasShortValue = false;
        }
        public void Set_DayOfMonth(byte D)
        {
            DayOfMonthWild = D;
        }

        /// <summary>
        /// This setter, like the deviation and clock ones, leaves HasShortValue alone; shortValue
        /// prints none of these fields.
        /// </summary>
        public void Set_dayOFWeekStatus(DayOFWeekStatus dws)
        {
            this.dayOFWeekStatusWild = dws;
        }

        public void Set_DayofWeek(byte D)
        {
            DayofWeekWild = D;
        }

        public void Set_deviationStatus(HE_DatetimeWildCarded.DeviationStatus ds)
        {
            this.deviationStatusWild = ds;
          
         }

        /// <summary>
        /// A deviation of -32768 stored here is encoded as 0x80 0x00, which FillByStringBytes reads
        /// back as the not-specified status rather than as a value.
        /// </summary>
        public void Set_deviation(Int16 dev)
        {
            deviationWild = dev;
        }


        public void Set_hourStatus(HE_DatetimeWildCarded.HourStatus hs)
        {
            this.hourStatusWild = hs;
            if (hs != HE_DatetimeWildCarded.HourStatus.NORMAL)
                this.HasShortValue = false;
        }
        public void Set_Hour(byte H)
        {
            HourWild = H;
        }

        public void Set_minuteStatus(HE_DatetimeWildCarded.MinuteStatus ms)
        {


            this.minuteStatusWild = ms;
            if (ms != HE_DatetimeWildCarded.MinuteStatus.NORMAL)
                this.HasShortValue = false;
        }
        public void Set_Minute(byte M)
        {
            MinuteWild = M;
        }

        public void Set_secondStatus(HE_DatetimeWildCarded.SecondStatus ss)
        {
            this.secondStatusWild = ss;

            if (ss != HE_DatetimeWildCarded.SecondStatus.NORMAL)
                this.HasShortValue = false;
        }

        public void Set_Second(byte s)
        {
            SecondWild = s;
        }

        public void Set_HundredthsOfSecondStatus(HE_DatetimeWildCarded.HundredthsOfSecondStatus hs)
        {

            this.hundredthsOfSecondStatusWild = hs;

            if (hs != HE_DatetimeWildCarded.HundredthsOfSecondStatus.NORMAL)
                this.HasShortValue = false;
        }

        public void Set_HundredthsOfSecond(byte hofs)
        {
          
          HundredthsOfSecondWild=hofs;
        }

        /// <summary>
        /// Stores one enum value. toDATA maps it to a single bit, so a combination of clock flags
        /// cannot be represented.
        /// </summary>
        public void Set_clockStatus(HE_DatetimeWildCarded.ClockStatusEnum cs)
        {
         
           
            clockStatusEnumWild = cs;
        }




        /// <summary>
        /// encodes the date-time as a length-prefixed byte sequence.
        /// </summary>
        /// <returns></returns>
        public List<byte> toDATA()
        {
            // Each field is chosen status-first. NORMAL reads the value through .Value, which
            // throws InvalidOperationException if only the status was set. Other named statuses
            // write their fixed byte. A missing status or OUT_OF_RANGE_HE falls to default and
            // writes the stored value or a fallback.
            try
            {
                byte yearHByte, yearLByte, month, dayOfMonth, dayOfweek, fullHour, Minute, Second, threeDigitsHundredhsOfASecond,deviationHByte,deviationLByte, statusbyte;

                // no input for year. It's not specified
                switch (yearStatusWild)
                {
                    // On a little-endian host BitConverter puts the low byte at index 0. Year
                    // 0x0514 (1300) therefore gives yearHByte 0x05 and yearLByte 0x14, and the
                    // wire order is high byte first.
                    case YearStatus.NORMAL:
                        var yearIntToByteArray = BitConverter.GetBytes(this.YearWild.Value);
                        yearHByte = yearIntToByteArray[1];
                        yearLByte = yearIntToByteArray[0];
                        break;
                    case YearStatus.NOTSPECIFIED:
                        // Both year bytes become 0xFF, which forms the 0xFFFF not-specified year.
                        yearHByte = yearLByte = NOT_SPECIFIED_DAY_OF_WEEK;
                        break;
                    default: // Maybe out of range jsut pass it.
                        // With no stored year this writes 0xFFFF. FillByStringBytes never stores a
                        // year for out-of-range input, so such a decoded year re-encodes as
                        // 0xFFFF.
                        var OORyearIntToByteArray = BitConverter.GetBytes(this.YearWild ?? 0xFFFF);
                        yearHByte = OORyearIntToByteArray[1];
                        yearLByte = OORyearIntToByteArray[0];
                        break;
                }


            


                switch (monthStatusWild)
                {
                    case MonthStatus.NORMAL:
                        month = this.MonthWild.Value;
                        break;                  
                    case MonthStatus.DAYLIGHTSAVINGSEND:
                        month = 0xFD;
                        break;
                    case MonthStatus.DAYLIGHTSAVINGSBEGIN:
                        month = 0xFE;
                        break;
                    case MonthStatus.NOTSPECIFIED:
                        month = NOT_SPECIFIED_DAY_OF_WEEK;
                        break;
                    default:
                        // Covers both a missing status, the usual case after FillByStringBytes or
                        // a Parse without monthStatus, and OUT_OF_RANGE_HE. FillByStringBytes
                        // keeps no month value for out-of-range bytes, so those come out as 0xFF.
                        month = this.MonthWild == null ? NOT_SPECIFIED_DAY_OF_WEEK : this.MonthWild.Value;
                        break;
                }




                switch (dayOfMonthStatusWild)
                {
                    case DayOfMonthStatus.NORMAL:
                        dayOfMonth = this.DayOfMonthWild.Value;
                        break;
                    case DayOfMonthStatus.SECONDLASTDAYOFMONTH:
                        dayOfMonth = 0xFD;
                        break;
                    case DayOfMonthStatus.LASTDAYOFMONTH:
                        dayOfMonth = 0xFE;
                        break;
                    case DayOfMonthStatus.NOTSPECIFIED:
                        dayOfMonth = NOT_SPECIFIED_DAY_OF_WEEK;
                        break;
                    default:
                        // Same fallback as month. A decoded out-of-range day such as 0x20 comes
                        // back out as 0xFF, because no value was stored for it.
                        dayOfMonth = this.DayOfMonthWild == null ? NOT_SPECIFIED_DAY_OF_WEEK : this.DayOfMonthWild.Value;
                        break;
                }

                


                switch (dayOFWeekStatusWild)
                {
                    case DayOFWeekStatus.NORMAL:
                        dayOfweek = this.DayofWeekWild.Value;
                        break;
                    case DayOFWeekStatus.NOTSPECIFIED:
                        dayOfweek = NOT_SPECIFIED_DAY_OF_WEEK;
                        break;
                    default:
                        // Weekdays decoded as out of range also re-encode as 0xFF, since
                        // FillByStringBytes stores no value for them.
                        dayOfweek = this.DayofWeekWild == null ? NOT_SPECIFIED_DAY_OF_WEEK : this.DayofWeekWild.Value; // Meaning an out of range value
                        break;
                }


                switch (deviationStatusWild)
                {
                    case DeviationStatus.NORMAL:
                        // The signed value is split like the year: -210 minutes (0xFF2E) gives
                        // deviationHByte 0xFF and deviationLByte 0x2E.
                        var intToByteArray = BitConverter.GetBytes(this.deviationWild.Value);
                        deviationHByte = intToByteArray[1];
                        deviationLByte = intToByteArray[0];
                        break;
                    case DeviationStatus.NOTSPECIFIED:
                        deviationHByte = 0x80;
                        deviationLByte = 0x00;
                        break;
                    default:
                        // A deviation given without its status is written; none at all is the
                        // "not specified" marker -32768 (0x80 0x00).
                        var devIntToByteArray = BitConverter.GetBytes(this.deviationWild ?? short.MinValue);
                        deviationHByte = devIntToByteArray[1];
                        deviationLByte = devIntToByteArray[0];
                        break;
                }
             

                // Clock status enum values are ordinals, not bit masks, so each one is passed to
                // Utility.SetBit on a zero byte as a single bit position: 0 to 3 for the first
                // four flags and 7 for daylight saving. A missing clock status falls to default
                // and becomes 0xFF, the same as NOTSPECIFIED.
                statusbyte = 0x00;
                switch (this.clockStatusEnumWild)
                {
                    case ClockStatusEnum.NORMAL:
                        statusbyte = 0x00; //"000000000"); //NORMAL
                        break;
                    case ClockStatusEnum.InvalidValue: // invalid value
                        statusbyte = Utility.SetBit(statusbyte, 0);
                        break;
                    case ClockStatusEnum.DoubtfulValue: //(doubtful value)
                        statusbyte = Utility.SetBit(statusbyte, 1);
                        break;
                    case ClockStatusEnum.DifferentClockBase: // (different clock base)
                        statusbyte = Utility.SetBit(statusbyte, 2);
                        break;
                    case ClockStatusEnum.InvalidClockStatus: // (invalid clock status)
                        statusbyte = Utility.SetBit(statusbyte, 3);
                        break;
                    case ClockStatusEnum.DaylightSavingActive: // (daylight saving active)
                        statusbyte = Utility.SetBit(statusbyte, 7);
                        break;
                    case ClockStatusEnum.NOTSPECIFIED: // (not specified)
                        statusbyte = 0xFF;
                        break;
                    default:
                        statusbyte = 0xFF;
                        break;
                }

              


                switch (hourStatusWild)
                {
                    case HourStatus.NORMAL:
                        fullHour = this.HourWild.Value;
                        break;
                    case HourStatus.NOTSPECIFIED:
                        fullHour = NOT_SPECIFIED_DAY_OF_WEEK;
                        break;
                    default:
                        // Hour, minute and second fall back the same way as month: the stored
                        // value if there is one, otherwise 0xFF.
                        fullHour = this.HourWild == null ? NOT_SPECIFIED_DAY_OF_WEEK : this.HourWild.Value;
                        break;
                }


                switch (minuteStatusWild)
                {
                    case MinuteStatus.NORMAL:
                        Minute = this.MinuteWild.Value;
                        break;
                    case MinuteStatus.NOTSPECIFIED:
                        Minute = NOT_SPECIFIED_DAY_OF_WEEK;
                        break;
                    default:
                        Minute = this.MinuteWild == null ? NOT_SPECIFIED_DAY_OF_WEEK : this.MinuteWild.Value;
                        break;
                }


                switch (secondStatusWild)
                {
                    case SecondStatus.NORMAL:
                        Second = this.SecondWild.Value;
                        break;

                    case SecondStatus.NOTSPECIFIED:
                        Second = NOT_SPECIFIED_DAY_OF_WEEK;
                        break;
                    default:
                        Second = this.SecondWild == null ? NOT_SPECIFIED_DAY_OF_WEEK : this.SecondWild.Value;
                        break;
                }


                switch (hundredthsOfSecondStatusWild)
                {
                    case HundredthsOfSecondStatus.NORMAL:
                        threeDigitsHundredhsOfASecond = this.HundredthsOfSecondWild.Value;
                        break;
                    case HundredthsOfSecondStatus.NOTSPECIFIED:
                        threeDigitsHundredhsOfASecond = NOT_SPECIFIED_DAY_OF_WEEK;
                        break;
                    default:
                        // Unlike the other fields, hundredths with neither a status nor a value is
                        // written as 0, not 0xFF.
                        threeDigitsHundredhsOfASecond = this.HundredthsOfSecondWild == null ?  (byte)0 : this.HundredthsOfSecondWild.Value;
                        break;
                }




                // Wire layout, 13 bytes: length 12, year high, year low, month, day of month, day
                // of week, hour, minute, second, hundredths, deviation high, deviation low, clock
                // status. FillByStringBytes reads the same order starting at index 0, without the
                // length byte.
                List<byte> data = new List<byte>();
                data.Add(lENGTH_DATETIME);
                data.Add(yearHByte);
                data.Add(yearLByte);
                data.Add(month);
                data.Add(dayOfMonth);
                data.Add(dayOfweek);
                data.Add(fullHour);
                data.Add(Minute);
                data.Add(Second);
                data.Add(threeDigitsHundredhsOfASecond);
                data.Add(deviationHByte);
                data.Add(deviationLByte);
                data.Add(statusbyte);
                return data;
            }
            catch (Exception)
            {
                throw;
            }
        }



        #region functions
        /// <summary>
        /// Sets the value and status of every date, time and deviation field to null and resets
        /// HasShortValue to true. The clock status and calendar kind are not touched here, and on a
        /// new instance they are null and Gregorian.
        /// </summary>
        private void intializeToNothing()
        {
            HourWild = null;
            hourStatusWild = null;
            MinuteWild = null;
            minuteStatusWild = null;
            SecondWild = null;
            secondStatusWild = null;
            HundredthsOfSecondWild = null;
            hundredthsOfSecondStatusWild = null;
            dayOfMonthStatusWild = null;
            DayOfMonthWild = null;
            dayOFWeekStatusWild = null;
            DayofWeekWild = null;
            monthStatusWild = null;
            MonthWild = null;
            yearStatusWild = null;
            YearWild = null;
            deviationWild = null;
            deviationStatusWild = null;
            HasShortValue = true;

        }

        
        #endregion

        #region static
        /// <summary>
        /// Builds an instance from the 12 data bytes in toDATA order without its leading length
        /// byte, reading by index the list that Utility.FillBytesByHexString returns. A list
        /// shorter than 12 makes the indexer throw ArgumentOutOfRangeException.
        /// </summary>
        public static HE_DatetimeWildCarded FillByStringBytes(string s)
        {
            HE_DatetimeWildCarded hE_Datetime = new HE_DatetimeWildCarded();
            List<byte> dateTimeSeq = Utility.FillBytesByHexString(s);

            byte YearH = dateTimeSeq[0];
            byte YearL = dateTimeSeq[1];
            byte Month = dateTimeSeq[2];

            byte day = dateTimeSeq[3];
            byte dayOfWeek = dateTimeSeq[4];
            byte Hour = dateTimeSeq[5];
            byte Minute = dateTimeSeq[6];
            byte Second = dateTimeSeq[7];
            byte HundredthOfASecond = dateTimeSeq[8];
            byte DeviationHB = dateTimeSeq[9];
            byte DeviationLB = dateTimeSeq[10];
            byte Status = dateTimeSeq[11];

            // Each byte goes through one if/else chain. A special marker sets only a status, an
            // out-of-range byte sets only OUT_OF_RANGE_HE, and an in-range byte sets only the
            // value, leaving its status null. toDATA's default branches are what encode these
            // value-only fields. Month 0 counts as in range and is stored.
            if (Month == 0xFE)
                hE_Datetime.Set_monthStatus(MonthStatus.DAYLIGHTSAVINGSBEGIN);
            else if (Month == 0xFD)
                hE_Datetime.Set_monthStatus(MonthStatus.DAYLIGHTSAVINGSEND);
            else if (Month == 0xFF)
                hE_Datetime.Set_monthStatus(MonthStatus.NOTSPECIFIED);
            else if (Month < 0x00 || Month > 0x0C)
                hE_Datetime.Set_monthStatus(MonthStatus.OUT_OF_RANGE_HE);
            else
                hE_Datetime.Set_Month(Month);


            // Day bytes 0 to 31 (0x1F) are stored as values; 0x20 to 0xFC are marked out of range.
            if (day == 0xFE)
                hE_Datetime.Set_dayOfMonthStatus(DayOfMonthStatus.LASTDAYOFMONTH);
            else if (day== 0xFF)
                hE_Datetime.Set_dayOfMonthStatus(DayOfMonthStatus.NOTSPECIFIED);
            else if (day == 0xFD)
                hE_Datetime.Set_dayOfMonthStatus(DayOfMonthStatus.SECONDLASTDAYOFMONTH);
            else if (day < 0x00 || day > 0x1F)
                hE_Datetime.Set_dayOfMonthStatus(DayOfMonthStatus.OUT_OF_RANGE_HE);
            else
                hE_Datetime.Set_DayOfMonth(day);




            // The wire year is big-endian, so the two bytes are reversed before
            // BitConverter.ToUInt16. On a little-endian host this turns 0x05 0x14 into 1300.
            var yearBA = new byte[] { YearH, YearL };
            Array.Reverse(yearBA);
            var tmpYear = BitConverter.ToUInt16(yearBA, 0);

            // Only years 1300 to 2300 (0x514 to 0x8FC) are stored. 0xFFFF means not specified, and
            // anything else, such as 0x0000 or 0x0900, gets OUT_OF_RANGE_HE with no year value.
            if (tmpYear == 0xFFFF)
                hE_Datetime.Set_yearStatus(YearStatus.NOTSPECIFIED);
            else if (tmpYear<0x514 || tmpYear > 0x8FC) //1300 - 2300
                hE_Datetime.Set_yearStatus(YearStatus.OUT_OF_RANGE_HE);
            else
              hE_Datetime.Set_Year(tmpYear);



            // Weekday 0 is stored as a value; only 8 to 0xFE are marked out of range.
            if (dayOfWeek == 0xFF)
                hE_Datetime.Set_dayOFWeekStatus(DayOFWeekStatus.NOTSPECIFIED);
            else if (dayOfWeek > 0x07 || dayOfWeek < 0x00)
                hE_Datetime.Set_dayOFWeekStatus(DayOFWeekStatus.OUT_OF_RANGE_HE);
            else
                hE_Datetime.Set_DayofWeek(dayOfWeek);



            // Hour 0 to 24, and minute and second 0 to 60 (0x3C), are stored as values; other
            // bytes except 0xFF are marked out of range.
            if (Hour == 0xFF)
                hE_Datetime.Set_hourStatus(HourStatus.NOTSPECIFIED);
            else if (Hour < 0 || Hour > 24)
                hE_Datetime.Set_hourStatus(HourStatus.OUT_OF_RANGE_HE);
            else
                hE_Datetime.Set_Hour(Hour);
                       

            if (Minute == 0xFF)
                hE_Datetime.Set_minuteStatus(MinuteStatus.NOTSPECIFIED);
            else if (Minute < 0x00 || Minute > 0x3C)
                hE_Datetime.Set_minuteStatus(MinuteStatus.OUT_OF_RANGE_HE);
            else
                hE_Datetime.Set_Minute(Minute);
            

            if (Second == 0xFF)
                hE_Datetime.Set_secondStatus(SecondStatus.NOTSPECIFIED);
            else if (Second < 0x00 || Second > 0x3C)
                hE_Datetime.Set_secondStatus(SecondStatus.OUT_OF_RANGE_HE);
            else
                hE_Datetime.Set_Second(Second);



            // Every byte except 0xFF ends up stored as the hundredths value.
            if (HundredthOfASecond == 0xFF)
                hE_Datetime.Set_HundredthsOfSecondStatus(HundredthsOfSecondStatus.NOTSPECIFIED);
            else if (HundredthOfASecond < 0x00 || HundredthOfASecond > 0x03E7)
                hE_Datetime.Set_HundredthsOfSecondStatus(HundredthsOfSecondStatus.OUT_OF_RANGE_HE);
            else
                hE_Datetime.Set_HundredthsOfSecond(HundredthOfASecond);
          


            Int16 tmpDeviation=0;
            // Deviation gets a status only for the 0x80 0x00 marker. Any other pair is reversed
            // from big-endian and stored as a signed value with no status, so 0xFF 0x2E becomes
            // -210.
            if (DeviationHB == 0x80 && DeviationLB == 0x00)
            { 
                hE_Datetime.Set_deviationStatus(DeviationStatus.NOTSPECIFIED);
            }
            else
            {
                var devBA = new byte[] { DeviationHB, DeviationLB };
                Array.Reverse(devBA);
                tmpDeviation = BitConverter.ToInt16(devBA, 0);
                hE_Datetime.Set_deviation(tmpDeviation);
            }




            // The status byte is reduced to one enum value. 0xFF means not specified; otherwise
            // the first of bit positions 0, 1, 2, 3 and 7 that Utility.TestBit reports decides it,
            // so 0x81 decodes as InvalidValue and the daylight-saving bit is dropped. Every path
            // sets some clock status.
            if (Status == 0xFF)
            {
                hE_Datetime.Set_clockStatus(HE_DatetimeWildCarded.ClockStatusEnum.NOTSPECIFIED);
            }
            else if (Utility.TestBit(Status, 0))// invalid value
            {
                hE_Datetime.Set_clockStatus(HE_DatetimeWildCarded.ClockStatusEnum.InvalidValue);
            }
            else if (Utility.TestBit(Status, 1)) //(doubtful value)
            {
                hE_Datetime.Set_clockStatus(HE_DatetimeWildCarded.ClockStatusEnum.DoubtfulValue);
            }
            else if (Utility.TestBit(Status, 2)) // (different clock base)
            {
                hE_Datetime.Set_clockStatus(HE_DatetimeWildCarded.ClockStatusEnum.DifferentClockBase);
            }
            else if (Utility.TestBit(Status, 3)) // (invalid clock status)
            {
                hE_Datetime.Set_clockStatus(HE_DatetimeWildCarded.ClockStatusEnum.InvalidClockStatus);
            }
            else if (Utility.TestBit(Status, 7)) // (daylight saving active)
            {
                hE_Datetime.Set_clockStatus(HE_DatetimeWildCarded.ClockStatusEnum.DaylightSavingActive);
            }
            else
            {
                hE_Datetime.Set_clockStatus(HE_DatetimeWildCarded.ClockStatusEnum.NORMAL); //NORMAL
            }




            
            return hE_Datetime;
        }
        /// <summary>
        /// Reads text such as "year=1300;month=5;hourStatus=NOTSPECIFIED", the form ToString
        /// writes, into a new instance and records the calendar kind. A repeated key simply
        /// overwrites the earlier one.
        /// </summary>
        public static Contracts.HE_DatetimeWildCarded Parse(string p, GregorianJalali gregorianJalali)
        {
            try
            {
                Contracts.HE_DatetimeWildCarded RET = new Contracts.HE_DatetimeWildCarded();
                // All spaces are removed and the whole text is upper-cased before splitting on
                // ';'. Keys therefore match without regard to case, and status names are compared
                // in upper case.
                string[] s = p.Trim().Replace(" ", "").ToUpper().Split(';');

                foreach (string item in s)
                {
                    // Items without '=' are skipped. When an item has more than one '=', the text
                    // after the second one is ignored.
                    if (!item.Contains("="))
                        continue;
                    var itemname = item.Split('=')[0].ToUpper();
                    var value = item.Split('=')[1].ToUpper();

                    // Numeric values keep only their digits, so "12h" reads as 12. A value with no
                    // digits leaves an empty string, which Convert rejects with FormatException,
                    // and a number too large for the target type throws OverflowException.
                    if (itemname == "YEAR")
                        RET.Set_Year(Convert.ToUInt16(Regex.Replace(value, "[^0-9]", "")));
                    // Enum.Parse here is case-sensitive on an already upper-cased value. Only
                    // all-capital names such as NORMAL or NOTSPECIFIED, or plain numbers such as
                    // 255, are accepted; anything else throws ArgumentException.
                    if (itemname == "YEARSTATUS")
                        RET.Set_yearStatus((HE_DatetimeWildCarded.YearStatus)Enum.Parse(typeof(HE_DatetimeWildCarded.YearStatus), value));

                    if (itemname == "MONTH")
                        RET.Set_Month(Convert.ToByte(Regex.Replace(value, "[^0-9]", "")));
                    if (itemname == "MONTHSTATUS")
                        RET.Set_monthStatus((HE_DatetimeWildCarded.MonthStatus)Enum.Parse(typeof(HE_DatetimeWildCarded.MonthStatus), value));


                    if (itemname == "DAYOFMONTH")
                        RET.Set_DayOfMonth(Convert.ToByte(Regex.Replace(value, "[^0-9]", "")));
                    if (itemname == "DAYOFMONTHSTATUS")
                        RET.Set_dayOfMonthStatus((HE_DatetimeWildCarded.DayOfMonthStatus)Enum.Parse(typeof(HE_DatetimeWildCarded.DayOfMonthStatus), value));


                    if (itemname == "DAYOFWEEK")
                        RET.Set_DayofWeek(Convert.ToByte(Regex.Replace(value, "[^0-9]", "")));
                    if (itemname == "DAYOFWEEKSTATUS")
                        RET.Set_dayOFWeekStatus((HE_DatetimeWildCarded.DayOFWeekStatus)Enum.Parse(typeof(HE_DatetimeWildCarded.DayOFWeekStatus), value));

                    if (itemname == "HOUR")
                        RET.Set_Hour(Convert.ToByte(Regex.Replace(value, "[^0-9]", "")));
                    if (itemname == "HOURSTATUS")
                        RET.Set_hourStatus((HE_DatetimeWildCarded.HourStatus)Enum.Parse(typeof(HE_DatetimeWildCarded.HourStatus), value));


                    if (itemname == "MINUTE")
                        RET.Set_Minute(Convert.ToByte(Regex.Replace(value, "[^0-9]", "")));
                    if (itemname == "MINUTESTATUS")
                        RET.Set_minuteStatus((HE_DatetimeWildCarded.MinuteStatus)Enum.Parse(typeof(HE_DatetimeWildCarded.MinuteStatus), value));


                    if (itemname == "SECOND")
                        RET.Set_Second(Convert.ToByte(Regex.Replace(value, "[^0-9]", "")));
                    if (itemname == "SECONDSTATUS")
                        RET.Set_secondStatus((HE_DatetimeWildCarded.SecondStatus)Enum.Parse(typeof(HE_DatetimeWildCarded.SecondStatus), value));


                    if (itemname == "HUNDREDTHSOFSECOND")
                        RET.Set_HundredthsOfSecond(Convert.ToByte(Regex.Replace(value, "[^0-9]", "")));
                    if (itemname == "HUNDREDTHSOFSECONDSTATUS")
                        RET.Set_HundredthsOfSecondStatus((HE_DatetimeWildCarded.HundredthsOfSecondStatus)Enum.Parse(typeof(HE_DatetimeWildCarded.HundredthsOfSecondStatus), value));


                    // Deviation keeps its minus sign, so "-210" stays negative.
                    if (itemname == "DEVIATION")
                        RET.Set_deviation(Convert.ToInt16(Regex.Replace(value, "[^0-9-]", "")));
                    if (itemname == "DEVIATIONSTATUS")
                        RET.Set_deviationStatus((HE_DatetimeWildCarded.DeviationStatus)Enum.Parse(typeof(HE_DatetimeWildCarded.DeviationStatus), value));


                    // Clock status is the only enum parsed with ignoreCase. Its names are
                    // mixed-case while the value has already been upper-cased, so a case-sensitive
                    // parse would not match them.
                    if (itemname == "CLOCKSTATUS")
                        RET.Set_clockStatus((HE_DatetimeWildCarded.ClockStatusEnum)Enum.Parse(typeof(HE_DatetimeWildCarded.ClockStatusEnum), value, true));
                }
                RET.gregorianJalali = gregorianJalali;
                // A clock status is derived only when no clockStatus item was given. Gregorian
                // gets NOTSPECIFIED. Jalali gets DaylightSavingActive or NORMAL depending on
                // CalendarTypes.isJalaliSummerTime for the month and day, or NOTSPECIFIED when
                // either is missing.
                if (RET.clockStatusEnumWild == null) //Missing
                {
                    switch (RET.gregorianJalali)
                    {
                        case HE_DatetimeWildCarded.GregorianJalali.Gregorian:
                            RET.Set_clockStatus(HE_DatetimeWildCarded.ClockStatusEnum.NOTSPECIFIED);
                            break;
                        case HE_DatetimeWildCarded.GregorianJalali.Jalali:
                            // Checks the stored values, not the statuses. A month given only as a
                            // status leaves MonthWild null and leads to NOTSPECIFIED.
                            if ((RET.DayOfMonthWild != null) && (RET.MonthWild != null))
                            {
                                bool tmp_isItJalaliSummerTime = CalendarTypes.isJalaliSummerTime((byte)RET.MonthWild, (byte)RET.DayOfMonthWild);
                                RET.Set_clockStatus((tmp_isItJalaliSummerTime) ? HE_DatetimeWildCarded.ClockStatusEnum.DaylightSavingActive : HE_DatetimeWildCarded.ClockStatusEnum.NORMAL);
                            }
                            else
                                RET.Set_clockStatus(HE_DatetimeWildCarded.ClockStatusEnum.NOTSPECIFIED);
                            break;
                    }
                }

                return RET;
            }
            catch (Exception)
            {
                throw;
            }

        }
        
        #endregion
        #region overrides

        /// <summary>
        /// Writes each non-null status and value as key=value; in a fixed order, with month and day
        /// padded to two digits. Parse upper-cases keys, so it reads these back. clockStatus is
        /// always written, and its value is empty when unset.
        /// </summary>
        public override string ToString()
        {
            var stb = new StringBuilder();
         
            if (yearStatusWild != null)
                stb.Append("yearStatus=" + yearStatusWild + ";");
            if (YearWild != null)
                stb.Append("year=" +YearWild + ";");
            if (monthStatusWild != null)
                stb.Append("monthStatus=" + monthStatusWild + ";");
            if (MonthWild != null)
                stb.Append("month=" + ((byte)MonthWild).ToString("00") + ";");
            if (dayOfMonthStatusWild != null)
                stb.Append("dayOfMonthStatus=" + dayOfMonthStatusWild + ";");
            if (DayOfMonthWild != null)
                stb.Append("dayOfMonth=" + ((byte)DayOfMonthWild).ToString("00") + ";");
            if (dayOFWeekStatusWild != null)
                stb.Append("dayOFWeekStatus=" + dayOFWeekStatusWild + ";");
            if (DayofWeekWild != null)
                stb.Append("dayOFWeek=" + DayofWeekWild + ";");
            if (hourStatusWild != null)
                stb.Append("hourStatus=" + hourStatusWild + ";");
            if (HourWild != null)
                stb.Append("hour=" + HourWild + ";");
            if (minuteStatusWild != null)
                stb.Append("minuteStatus=" + minuteStatusWild + ";");
            if (MinuteWild != null)
                stb.Append("minute=" + MinuteWild + ";");
            if (secondStatusWild != null)
                stb.Append("secondStatus=" + secondStatusWild + ";");
            if (SecondWild != null)
                stb.Append("second=" + SecondWild + ";");
            if (hundredthsOfSecondStatusWild != null)
                stb.Append("HundredthsOfsecondStatus=" + hundredthsOfSecondStatusWild + ";");
            if (HundredthsOfSecondWild != null)
                stb.Append("HundredthsOfsecond=" + HundredthsOfSecondWild + ";");
            if (deviationStatusWild != null)
                stb.Append("deviationStatus=" + deviationStatusWild + ";");
            if (deviationWild != null)
                stb.Append("deviation=" + deviationWild + ";");

                stb.Append("clockStatus=" + this.clockStatusEnumWild.ToString() + ";");

            return stb.ToString();
        }
        /// <summary>
        /// Wraps the ToString text in a TLV as an octet string. The reading type is
        /// GregorianDateTime when gregorianJalali is Gregorian and PersianDateTime otherwise.
        /// </summary>
        public TLV toTLV()
        {
            try
            {
                TLV.ReadingType_HE_MDM readingType_HE_MDM = this.gregorianJalali == GregorianJalali.Gregorian ? TLV.ReadingType_HE_MDM.GregorianDateTime : TLV.ReadingType_HE_MDM.PersianDateTime;
                return new TLV(Contracts.Data_Formats.Data.octet_string, 0, this.ToString(), readingType_HE_MDM);
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion

        public string valForMdm
        {
            get { return _valForMdm; }
            set { _valForMdm = value; }
        }

        /// <summary>
        /// Numbers a DayOfWeek for the given calendar. Gregorian counts Monday 1 to Sunday 7 and
        /// Jalali counts Saturday 1 to Friday 7, so Friday gives 5 or 7. Any calendarType other
        /// than CalendarType.Gregorian uses the Jalali table, and both tables are rebuilt on every
        /// call.
        /// </summary>
        public int getDayOfWeek(DayOfWeek dayOfWeek, CalendarType calendarType)
        {
            Dictionary<DayOfWeek, int> gregorianDays = new Dictionary<DayOfWeek, int>();
            Dictionary<DayOfWeek, int> jalaliDays = new Dictionary<DayOfWeek, int>();
            gregorianDays.Add(DayOfWeek.Saturday, 6);
            gregorianDays.Add(DayOfWeek.Sunday, 7);
            gregorianDays.Add(DayOfWeek.Monday, 1);
            gregorianDays.Add(DayOfWeek.Tuesday, 2);
            gregorianDays.Add(DayOfWeek.Wednesday, 3);
            gregorianDays.Add(DayOfWeek.Thursday, 4);
            gregorianDays.Add(DayOfWeek.Friday, 5);
            jalaliDays.Add(DayOfWeek.Saturday, 1);
            jalaliDays.Add(DayOfWeek.Sunday, 2);
            jalaliDays.Add(DayOfWeek.Monday, 3);
            jalaliDays.Add(DayOfWeek.Tuesday, 4);
            jalaliDays.Add(DayOfWeek.Wednesday, 5);
            jalaliDays.Add(DayOfWeek.Thursday, 6);
            jalaliDays.Add(DayOfWeek.Friday, 7);
            return calendarType == CalendarType.Gregorian ? gregorianDays[dayOfWeek] : jalaliDays[dayOfWeek];
        }

        #region Data Structure
        //The data element is of compound type and is composed of the following elements/sub-items:
        //- Year.
        //It is an unsigned double-octet and shall be set to the range [0 … 65535]. Year = 0xFFFF corresponds to NOT_SPECIFIED.
        //- Month.
        //Month shall be encoded as a single byte in the range 1 to 12 meaning January to December,
        //or 0xFD (daylight savings end), 0xFE (daylight savings begin), or 0xFF (not specified).
        //- Day of month.
        //Day of month is encoded as a single byte to represent the day of month (values 1 to 31 encoded straight forward)
        //or as special values:
        //0xFD second last day of month
        //0xFE last day of month
        //0xFF not specified     
        //- Day of week.
        //Day of week is encoded as a single byte; values from 1 (monday) to 7 (sunday). This value is automatically evaluated and shall be set correctly 
        //when other attributes of date are updated. In case the day of week is not specified, it shall be given the value 0xFF corresponding to NOT_SPECIFIED.
        //- Hour.
        //The full hour shall be encoded as a single byte representing values 0 to 24, or 0xFF corresponding to NOT_SPECIFIED (not specified).
        //- Minute.
        //Minute shall be encoded as a single byte to represent the value 0 to 60, or 0xFF corresponding to NOT_SPECIFIED (not specified). 
        //The value 0x3C (60) can be used only to encode midnight of the next day. In this case the Hour element shall be 0x00 as well.
        //-  Second
        //Second shall be encoded as a single byte to represent the value 0 to 60, or 0xFF corresponding to NOT_SPECIFIED (not specified).
        //- Hundredths of second
        //The hundredths of second value shall be encoded as a single byte. The value range in the field is [0, 99]; the value of this element
        //shall be in the range [0, 99]. In case of the hundredths of second information is not specified, the element shall be equal to 0xFF (NOT_SPECIFIED).
        //- Deviation
        //Deviation parameter is a signed integer (in minutes). Typical deviations to be reported is local time deviation to universal time.
        //Note that this value may change due to daylight saving changes or it may be defined by an appropriate COSEM object.
        //The value shall be set to the range [-720 …. + 720 ]; the value of this element shall be in the range [-720 …. + 720 ],
        //reporting the deviation inmminutes. 0x8000 (-32768) corresponds to NOT_SPECIFIED.
        //- Clock status
        //Clock status is encoded as an 8-bit register. It is typically used to convey the status of the meters internal clock. Reported when returning a CLOCK object..

        #endregion

        public enum ClockStatusEnum
        {
            /// <summary>
            /// Ordinal codes, not the bit values of the wire byte. toDATA and FillByStringBytes
            /// translate between these codes and bit positions 0, 1, 2, 3 and 7.
            /// </summary>
            NORMAL = 0,
            InvalidValue = 1,// invalid value
            DoubtfulValue = 2,//(doubtful value)
            DifferentClockBase = 3,// (different clock base)
            InvalidClockStatus = 4,// (invalid clock status)
            DaylightSavingActive = 5,// (daylight saving active)
            NOTSPECIFIED = 0xFF,// (not specified)            

        }
      
    }
}
