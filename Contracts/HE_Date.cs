/*
 * Holds a date whose year, month, day of month and day of week may each be a concrete value or a
 * wildcard status, and converts it between three forms: a 6-byte list (0x05, then year high and
 * low bytes, month, day, weekday), hex text of the 5 date bytes, and semicolon-separated key=value
 * text. Each part is a nullable value field paired with a nullable status field. The public Set_
 * value methods also mark the status NORMAL, but the two parsers fill only one half of each pair
 * and leave the other null. toDATA treats a null status like NORMAL by falling to each switch's
 * default, while toTLV carries the ToString text.
 */
using Persia;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Text.RegularExpressions;

namespace Contracts
{
    [DataContract(IsReference = true)]
    public class HE_Date : IClassId
    {
        /// <summary>
        /// Checks only the raw value fields, not the statuses. A comparison against a null nullable
        /// is false, so an unset field passes every test. For example, a date from
        /// ParseWildCarded("month=FD") has MonthWild null and is still accepted. Day of week 0 also
        /// passes, because only values above 7 are rejected, and the year fails only when it is 0.
        /// </summary>
        public  bool isItReasonableHardCoded()
        {
            //DayOfMonth
            if (DayOfMonthWild == 0 || DayOfMonthWild > 31)
            {
                return false;
            }

            //DayOfWeek
            if (DayofWeekWild > 7)
            {
                return false;
            }

            //Month
            if (MonthWild == 0 || MonthWild > 12)
            {
                return false;
            }

            //Year
            if (YearWild == 0)
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Null until a setter, constructor or parser fills it; toDATA sends 0xFFFF for
        /// NOTSPECIFIED and otherwise YearWild.
        /// </summary>
        [IgnoreDataMember]
        private YearStatus? yearStatusWild;
        [Display(Name = "سال")]
        public void Set_yearStatus(YearStatus ys)
        {
            yearStatusWild = ys;
        }

        [IgnoreDataMember]
        private ushort? YearWild;
        /// <summary>
        /// Setting a value also marks its status NORMAL, and the month, day and weekday setters do
        /// the same. A status set earlier is therefore overwritten, so to store a wildcard, call
        /// the status setter after, or instead of, the value setter.
        /// </summary>
        [Display(Name = "سال")]
        public void Set_Year(ushort y)
        {
            YearWild = y;
            yearStatusWild = YearStatus.NORMAL;
        }



        [IgnoreDataMember]
        private MonthStatus? monthStatusWild;
        [Display(Name = "ماه")]
        public void Set_monthStatus(MonthStatus ms)
        {
            monthStatusWild = ms;
        }

        [IgnoreDataMember]
        private byte? MonthWild;
        [Display(Name = "ماه")]
        public void Set_Month(byte M)
        {
            MonthWild = M;
            monthStatusWild = MonthStatus.NORMAL;
        }

        [IgnoreDataMember]
        private DayOfMonthStatus? dayOfMonthStatusWild;
        [Display(Name = "روز از ماه")]
        [SetServiceState(Name = "روز از ماه")]
        public void Set_dayOfMonthStatus(DayOfMonthStatus ds)
        {
            dayOfMonthStatusWild = ds;
        }

        [IgnoreDataMember]
        private byte? DayOfMonthWild;
        [Display(Name = "روز از ماه")]
        [SetServiceState(Name = "روز از ماه")]
        public void Set_DayOfMonth(byte D)
        {
            DayOfMonthWild = D;
            dayOfMonthStatusWild = DayOfMonthStatus.NORMAL;
        }

        /// <summary>
        /// Only the full constructor sets this; otherwise it keeps default(DateTime), which
        /// ToString still converts to a Persian date.
        /// </summary>
        private DateTime DotnetDateTime { get; set; }
        /// <summary>
        /// Member values equal the wire bytes for each wildcard, so FillByStringBytes can cast them
        /// to byte as case labels; NORMAL means the day byte carries DayOfMonthWild.
        /// </summary>
        public enum DayOfMonthStatus
        {
            NORMAL = 0,
            SECONDLASTDAYOFMONTH = 0xFD,
            LASTDAYOFMONTH = 0xFE,
            NOTSPECIFIED = 0xFF
        }


        [IgnoreDataMember]
        private DayOFWeekStatus? dayOFWeekStatusWild;
        [Display(Name = "روز از هفته")]
        [SetServiceState(Name = "روز از هفته")]
        public void Set_dayOFWeekStatus(DayOFWeekStatus dws)
        {
            dayOFWeekStatusWild = dws;
        }

        [IgnoreDataMember]
        private byte? DayofWeekWild;
        [Display(Name = "روز از هفته")]
        [SetServiceState(Name = "روز از هفته")]
        public void Set_DayofWeek(byte D)
        {
            DayofWeekWild = D;
            dayOFWeekStatusWild = DayOFWeekStatus.NORMAL;
        }


        /// <summary>
        /// Only true makes ToString print the stored year, month and day; false and the default
        /// null both switch to the Persian conversion of DotnetDateTime.
        /// </summary>
        [IgnoreDataMember]
        private bool? IsGeorgian;

        [Display(Name = "HE_Date صحيح است")]
        public void SetIsGeorgian(bool isGeorgian)
        {
            IsGeorgian = isGeorgian;
        }

        /// <summary>
        /// Leaves every value and status null. Before toDATA the instance must be filled, because a
        /// NORMAL or null status with a null value makes .Value throw InvalidOperationException.
        /// </summary>
        public HE_Date()
        {
            intializeToNothing();
        }

        /// <summary>
        /// The values always come from dotnetDateTime, but the statuses are stored as given. A
        /// non-NORMAL status therefore makes toDATA send the wildcard byte instead of the stored
        /// value. DateTime years run from 1 to 9999, so the ushort cast loses nothing.
        /// </summary>
        public HE_Date(DateTime dotnetDateTime,
            YearStatus yearStatus,
            MonthStatus monthStatus,
            DayOfMonthStatus dayOfMonthStatus,
            DayOFWeekStatus dayOFWeekStatus, bool isGeorgian = true)
        {
            try
            {
                yearStatusWild = yearStatus;
                monthStatusWild = monthStatus;
                dayOfMonthStatusWild = dayOfMonthStatus;
                dayOFWeekStatusWild = dayOFWeekStatus;
                DotnetDateTime = dotnetDateTime;
                IsGeorgian = isGeorgian;
                // The day of week is copied from DayOfWeek, with Sunday (0) mapped to the DLMS value
                // 7 (SUNDAY_DAY_OF_WEEK).
                YearWild = (ushort)dotnetDateTime.Year;
                MonthWild = (byte)dotnetDateTime.Month;
                DayOfMonthWild = (byte)dotnetDateTime.Day;
                DayofWeekWild = dotnetDateTime.DayOfWeek == DayOfWeek.Sunday ? SUNDAY_DAY_OF_WEEK : (byte)dotnetDateTime.DayOfWeek;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Builds the 6-byte list from the length byte 0x05 and the five date bytes. Each part is a
        /// switch on its status; a null status matches no case and takes the default, which sends
        /// the stored value.
        /// </summary>
        public List<byte> toDATA()
        {
            try
            {
                //5 me be az astan shoru mishavad

                byte yearWild_highByte;
                byte yearWild_lowByte;

                switch (yearStatusWild)
                {
                    case YearStatus.NORMAL:
                        // BitConverter follows machine byte order, so on a little-endian machine
                        // index 1 is the high byte. Example: 2024 = 0x07E8 gives [0xE8, 0x07], so
                        // 0x07 then 0xE8 are sent.
                        var yearInBytes = BitConverter.GetBytes(YearWild.Value);
                        yearWild_highByte = yearInBytes[1];
                        yearWild_lowByte = yearInBytes[0];
                        break;
                    case YearStatus.NOTSPECIFIED:
                        yearWild_highByte = (byte)0xFF;
                        yearWild_lowByte = (byte)0xFF;
                        break;
                    // Reached for a null status; throws InvalidOperationException if YearWild is
                    // null too.
                    default:
                        var yearInBytes2 = BitConverter.GetBytes(YearWild.Value);
                        yearWild_highByte = yearInBytes2[1];
                        yearWild_lowByte = yearInBytes2[0];
                        break;
                }



                byte monthWild;

                switch (monthStatusWild)
                {
                    case MonthStatus.NORMAL:
                        monthWild = MonthWild.Value;
                        break;
                    case MonthStatus.DAYLIGHTSAVINGSEND:
                        monthWild = (byte)0xFD;
                        break;
                    case MonthStatus.DAYLIGHTSAVINGSBEGIN:
                        monthWild = (byte)0xFE;
                        break;
                    case MonthStatus.NOTSPECIFIED:
                        monthWild = (byte)0xFF;
                        break;
                    // Null status lands here and sends MonthWild; the same applies to the
                    // day-of-month default below.
                    default:
                        monthWild = MonthWild.Value;
                        break;
                }


                byte day_of_monthWild;

                switch (dayOfMonthStatusWild)
                {
                    case DayOfMonthStatus.NORMAL:
                        day_of_monthWild = DayOfMonthWild.Value;
                        break;
                    case DayOfMonthStatus.SECONDLASTDAYOFMONTH:
                        day_of_monthWild = (byte)0xFD;
                        break;
                    case DayOfMonthStatus.LASTDAYOFMONTH:
                        day_of_monthWild = (byte)0xFE;
                        break;
                    case DayOfMonthStatus.NOTSPECIFIED:
                        day_of_monthWild = (byte)0xFF;
                        break;
                    default:
                        day_of_monthWild = DayOfMonthWild.Value;
                        break;

                }


                byte dayofWeekWild;

                switch (dayOFWeekStatusWild)
                {
                    case DayOFWeekStatus.NORMAL:
                        dayofWeekWild = DayofWeekWild.Value;
                        break;
                    case DayOFWeekStatus.NOTSPECIFIED:
                        dayofWeekWild = (byte)0xFF;
                        break;
                    default:
                        // Unlike the other parts, a null status with a null value sends 0xFF
                        // instead of throwing; the NORMAL case above still throws on a null value.
                        dayofWeekWild = DayofWeekWild==null?(byte)0xFF:DayofWeekWild.Value;
                        break;

                }

                var listRValue = new List<byte>();
                // This prefix counts the 5 bytes that follow and equals lENGTH_DATE.
                // FillByStringBytes expects its input without it.
                listRValue.Add(0x05);
                listRValue.Add(yearWild_highByte);
                listRValue.Add(yearWild_lowByte);
                listRValue.Add(monthWild);
                listRValue.Add(day_of_monthWild);
                listRValue.Add(dayofWeekWild);
                return listRValue;

            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Reads the 5 date bytes from hex text that starts at the year high byte, with no length
        /// prefix, so the decoded input must hold at least 5 bytes. Each part sets either its
        /// status (for a wildcard byte) or its value, never both, and leaves the other null.
        /// IsGeorgian stays null, so ToString reports Persian values from the default
        /// DotnetDateTime.
        /// </summary>
        public static HE_Date FillByStringBytes(string s)
        {
            HE_Date rvalue = new HE_Date();

            
            var ls= Utility.FillBytesByHexString(s);


            var yearWild_highByte =ls[0];
            var yearWild_lowByte = ls[1];
            var monthWild = ls[2];
            var day_of_monthWild = ls[3];
            var dayofWeekWild = ls[4];



            // 0xFD, 0xFE and 0xFF become statuses. Any other byte, 0 or 13 included, is kept as
            // the month without a range check.
            switch (monthWild)
            {
                case (byte)MonthStatus.DAYLIGHTSAVINGSBEGIN:
                    rvalue.monthStatusWild = MonthStatus.DAYLIGHTSAVINGSBEGIN;
                    break;
                case (byte)MonthStatus.DAYLIGHTSAVINGSEND:
                    rvalue.monthStatusWild = MonthStatus.DAYLIGHTSAVINGSEND;
                    break;
                case (byte)MonthStatus.NOTSPECIFIED:
                    rvalue.monthStatusWild = MonthStatus.NOTSPECIFIED;
                    break;

                default:
                    rvalue.MonthWild = monthWild;
                    break;
            }
            switch (day_of_monthWild)
            {
                case (byte)DayOfMonthStatus.LASTDAYOFMONTH:
                    rvalue.dayOfMonthStatusWild = DayOfMonthStatus.LASTDAYOFMONTH;
                    break;
                case (byte)DayOfMonthStatus.NOTSPECIFIED:
                    rvalue.dayOfMonthStatusWild = DayOfMonthStatus.NOTSPECIFIED;
                    break;
                case (byte)DayOfMonthStatus.SECONDLASTDAYOFMONTH:
                    rvalue.dayOfMonthStatusWild = DayOfMonthStatus.SECONDLASTDAYOFMONTH;
                    break;
                default:
                    rvalue.DayOfMonthWild = day_of_monthWild;
                    break;
            }

            // Reversing to [low, high] lets BitConverter rebuild high-byte-first order on a
            // little-endian machine: 0x07, 0xE8 gives 0x07E8 = 2024. Only 0xFFFF is a year
            // wildcard.
            byte[] ls_bytearray = new byte[] { yearWild_highByte, yearWild_lowByte };
            Array.Reverse(ls_bytearray);
            var ls_16 = BitConverter.ToUInt16(ls_bytearray, 0);
            switch (ls_16)
            {
                case 0xFFFF:
                    rvalue.yearStatusWild = YearStatus.NOTSPECIFIED;
                    break;
                default:
                    rvalue.YearWild = ls_16;
                    break;
            }

            // Only 0xFF is a wildcard; every other byte, 0 included, is stored as the day of week.
            switch (dayofWeekWild)
            {
                case 0xFF:
                    rvalue.dayOFWeekStatusWild = DayOFWeekStatus.NOTSPECIFIED;
                    break;
                default:
                    rvalue.DayofWeekWild = dayofWeekWild;
                    break;
            }

            return rvalue;
        }

        /// <summary>
        /// Clears the four value and status pairs; IsGeorgian, DotnetDateTime and valForMdm are
        /// left as they are.
        /// </summary>
        private void intializeToNothing()
        {
            dayOfMonthStatusWild = null;
            DayOfMonthWild = null;
            dayOFWeekStatusWild = null;
            DayofWeekWild = null;
            monthStatusWild = null;
            MonthWild = null;
            yearStatusWild = null;
            YearWild = null;
        }

        /// <summary>
        /// Parses text such as "year=2024;month=FD;dayOfMonth=5", with case-insensitive keys and
        /// spaces ignored. Pairs without '=' and unknown keys are skipped, and a repeated key
        /// overwrites the earlier value. Only the text between the first and second '=' is read as
        /// the value. Value keys set only the value field and *STATUS keys set only the status, so
        /// the other half of each pair stays null unless given. ToString's key=value output uses
        /// these same keys.
        /// </summary>
        public static HE_Date ParseWildCarded(string p)
        {

            try
            {

                HE_Date rvalue = new HE_Date();
                // Parsed values are kept as written, as the full constructor keeps them by default.
                rvalue.SetIsGeorgian(true);

                // The whole text is upper-cased, so the hex-prefixed cases below are written as
                // "0XFD" style.
                var rt_id_splits = p.Trim().Replace(" ", "").ToUpper().Split(';');

                foreach (var x in rt_id_splits)
                {
                    if (!x.Contains("="))
                    {
                        continue;
                    }

                    string parameterName = x.Split('=')[0].ToUpper();
                    string parameterValueInStr = x.Split('=')[1].ToUpper();




                    if (parameterName == "YEAR")
                    {
                        // Every non-digit is removed before parsing, so "FD" becomes empty and
                        // goes to the wildcard branch. The wildcard "0xFFFF" (or "0xFF") also goes
                        // to the wildcard branch; other text mixing letters and digits keeps its digits.
                        string yearz = Regex.IsMatch(parameterValueInStr, "^0XFF(FF)?$") ? "" : Regex.Replace(parameterValueInStr, "[^0-9]", "");
                        // A number above 65535 fails TryParse and also becomes NOTSPECIFIED; "0"
                        // is stored here and is only rejected by isItReasonableHardCoded.
                        ushort yearInt=0;
                        if(ushort.TryParse(yearz,out yearInt))
                        {
                            rvalue.YearWild = (ushort)yearInt;
                        }
                        else
                        {
                            rvalue.yearStatusWild = YearStatus.NOTSPECIFIED;
                        }
                    
                    }
                    else if (parameterName == "YEARSTATUS")
                    {
                        // Enum.Parse matches the upper-cased text against the member names, which
                        // are all upper case. An unknown name throws ArgumentException, which the
                        // catch below rethrows.
                        rvalue.yearStatusWild = (YearStatus)Enum.Parse(typeof(YearStatus), parameterValueInStr);
                    }
                    else if (parameterName == "MONTH")
                    {
                        // Only the exact forms 0XFD, 0XFE and 0XFF go to the switch; other text
                        // keeps its digits, so "0XF1" parses as month 1. A number above 255 fails
                        // TryParse and becomes NOTSPECIFIED, and the month is not range-checked.
                        string monthz = Regex.IsMatch(parameterValueInStr, "^0XF[DEF]$") ? "" : Regex.Replace(parameterValueInStr, "[^0-9]", "");
                        byte monthInt = 0;
                        if(byte.TryParse(monthz,out monthInt))
                        {
                            rvalue.MonthWild = monthInt;
                        }
                        else
                        {
                            // Bare "FD" or "FE" arrive here because removing their letters leaves
                            // an empty string; any other unparsed text falls to the default and is
                            // treated as unspecified.
                            switch (parameterValueInStr)
                            {
                                case "0XFD":
                                case "FD":
                                    rvalue.monthStatusWild = MonthStatus.DAYLIGHTSAVINGSEND;
                                    break;
                                case "0XFE":
                                case "FE":
                                    rvalue.monthStatusWild = MonthStatus.DAYLIGHTSAVINGSBEGIN;
                                    break;
                                case "0XFF":
                                case "FF":
                                default:

                                    rvalue.monthStatusWild = MonthStatus.NOTSPECIFIED;
                                    break;
                            }
                        }
                        
                    }
                    else if (parameterName == "MONTHSTATUS")
                    {
                        rvalue.monthStatusWild = (MonthStatus)Enum.Parse(typeof(MonthStatus), parameterValueInStr);
                    }
                    else if (parameterName == "DAYOFMONTH")
                    {
                        // Works the same way as month: FD is the second-last day, FE the last, and
                        // anything else that cannot be parsed is unspecified. Example:
                        // "dayOfMonth=0xFE" sets LASTDAYOFMONTH and leaves DayOfMonthWild null.
                        string dayOfMonthIntz = Regex.IsMatch(parameterValueInStr, "^0XF[DEF]$") ? "" : Regex.Replace(parameterValueInStr, "[^0-9]", "");
                        byte parsedDayOfMonthInt = 0;
                        if(byte.TryParse(dayOfMonthIntz,out parsedDayOfMonthInt))
                        {
                            rvalue.DayOfMonthWild = parsedDayOfMonthInt;
                        }
                        else
                        {
                            switch (parameterValueInStr)
                            {
                                case "0XFD":
                                case "FD":
                                    rvalue.dayOfMonthStatusWild = DayOfMonthStatus.SECONDLASTDAYOFMONTH;
                                    break;
                                case "0XFE":
                                case "FE":
                                    rvalue.dayOfMonthStatusWild = DayOfMonthStatus.LASTDAYOFMONTH;
                                    break;
                                case "0XFF":
                                case "FF":
                                default:

                                    rvalue.dayOfMonthStatusWild = DayOfMonthStatus.NOTSPECIFIED;
                                    break;
                            }
                        }
                        
                    }
                    else if (parameterName == "DAYOFMONTHSTATUS")
                    {
                        rvalue.dayOfMonthStatusWild = (DayOfMonthStatus)Enum.Parse(typeof(DayOfMonthStatus), parameterValueInStr);
                    }
                    else if (parameterName == "DAYOFWEEK")
                    {
                        // Only the exact form 0XFF is diverted. "0XFE" keeps its digit and gives
                        // day of week 0, and values up to 255 are stored without a 1 to 7 check.
                        // Bare "FF", or any text with no digits, ends up NOTSPECIFIED.
                        var intDayOfWeek = parameterValueInStr == "0XFF" ? "" : Regex.Replace(parameterValueInStr, "[^0-9]", "");
                        byte DayOfWeekInt = 0;
                        if(byte.TryParse(intDayOfWeek,out DayOfWeekInt))
                        {
                            rvalue.DayofWeekWild = DayOfWeekInt;
                        }
                        else
                        {
                            rvalue.dayOFWeekStatusWild = DayOFWeekStatus.NOTSPECIFIED;
                        }
                    
                    }
                    else if (parameterName == "DAYOFWEEKSTATUS")
                    {
                        rvalue.dayOFWeekStatusWild = (DayOFWeekStatus)Enum.Parse(typeof(DayOFWeekStatus), parameterValueInStr);
                    }
                }
                return rvalue;


            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// If all four statuses are exactly NORMAL (null does not count), returns
        /// DateTime.ToString() for the stored year, month and day, in the current culture's format
        /// with a midnight time and no weekday. An impossible date such as month 13 or 31 April
        /// throws ArgumentOutOfRangeException. Otherwise it appends a "key=value;" pair for each
        /// non-null field, each status before its value.
        /// </summary>
        public override string ToString()
        {
            // DotnetDateTime is set only by the full constructor; the Persian values below are used
            // only for a date built from it as not Gregorian.
            int[] ShamsiDate = Persia.Calendar.ConvertToPersian(DotnetDateTime).ArrayType;//روز تا سال و میلادی به شمسی

            if (yearStatusWild == YearStatus.NORMAL && monthStatusWild == MonthStatus.NORMAL
                && dayOfMonthStatusWild == DayOfMonthStatus.NORMAL && dayOFWeekStatusWild == DayOFWeekStatus.NORMAL)
            {
                return new DateTime(YearWild.Value, MonthWild.Value, DayOfMonthWild.Value).ToString();
            }

            StringBuilder sb = new StringBuilder();
            if (yearStatusWild != null)
            {
                sb.Append("yearStatus=" + yearStatusWild.ToString() + ";");
            }

            if (YearWild != null)
            {
                if (IsGeorgian == true)
                {
                    sb.Append("year=" + YearWild.ToString() + ";");
                }
                else
                {
                    // Whether a year is written still depends on YearWild, but the number comes
                    // from DotnetDateTime's Persian date, so a stored year that differs from
                    // DotnetDateTime is not shown.
                    sb.Append("year=" + ShamsiDate[0].ToString() + ";");
                }
            }

            if (monthStatusWild != null)
            {
                sb.Append("monthStatus=" + monthStatusWild.ToString() + ";");
            }

            // Month and day are zero-padded to two digits but the year is not: 5 March 2024 gives
            // "year=2024;month=03;dayOfMonth=05;".
            if (MonthWild != null)
            {
                if (IsGeorgian == true)
                {
                    int parseMonth = (int)MonthWild.Value;
                    sb.Append("month=" + parseMonth.ToString("00") + ";");
                }
                else
                {
                    sb.Append("month=" + ShamsiDate[1].ToString() + ";");
                }
            }

            if (dayOfMonthStatusWild != null)
            {
                sb.Append("dayOfMonthStatus=" + dayOfMonthStatusWild.ToString() + ";");
            }

            if (DayOfMonthWild != null)
            {
                if (IsGeorgian == true)
                {
                    int parseDayOfMonth = (int)DayOfMonthWild.Value;
                    sb.Append("dayOfMonth=" + parseDayOfMonth.ToString("00") + ";");
                }
                else
                {
                    sb.Append("dayOfMonth=" + ShamsiDate[2].ToString() + ";");
                }
            }

            if (dayOFWeekStatusWild != null)
            {
                sb.Append("dayOFWeekStatus=" + dayOFWeekStatusWild.ToString() + ";");
            }

            // The day of week is written raw in both calendars; its key differs in case from the
            // parser's, but ParseWildCarded upper-cases keys.
            if (DayofWeekWild != null)
            {
                sb.Append("dayOFWeek=" + DayofWeekWild.ToString() + ";");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Wraps the ToString text, not the toDATA bytes, so the content depends on ToString's
        /// calendar choice and culture.
        /// </summary>
        public TLV toTLV()
        {
            try
            {
                TLV tlv = new TLV(Data_Formats.Data.octet_string, (uint)0, ToString(), TLV.ReadingType_HE_MDM.Date);
                return tlv;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// NOTSPECIFIED is 0xFFFF to match the two-byte year wildcard; toDATA writes those bytes
        /// itself instead of casting this value.
        /// </summary>
        public enum YearStatus
        {
            NORMAL = 0,
            NOTSPECIFIED = 0xFFFF
        }

        /// <summary>
        /// Wildcard members equal the month wire bytes written by toDATA and matched by
        /// FillByStringBytes.
        /// </summary>
        public enum MonthStatus
        {
            NORMAL = 0,
            DAYLIGHTSAVINGSEND = 0xFD,
            DAYLIGHTSAVINGSBEGIN = 0xFE,
            NOTSPECIFIED = 0xFF
        }

        public enum DayOFWeekStatus
        {
            NORMAL = 0,
            NOTSPECIFIED = 0xFF
        }
        /// <summary>
        /// lENGTH_DATE equals the prefix byte that toDATA writes. SUNDAY_DAY_OF_WEEK is what the
        /// full constructor stores for Sunday in place of DayOfWeek's 0.
        /// </summary>
        public const byte lENGTH_DATE = 0x05;
        public const byte SUNDAY_DAY_OF_WEEK = 0x07;

        const byte NOT_SPECIFIED_DAY_OF_WEEK = 0xFF;

        const string DateSeperator = "-";//date separaor
        private string _valForMdm;
        public string valForMdm { get { return _valForMdm; } set { _valForMdm = value; } }

        /// <summary>
        /// The English numbering runs Monday=1 to Sunday=7, and the Persian numbering runs
        /// Saturday=1 to Friday=7, so Friday gives 5 or 7. Any CalendarType other than English uses
        /// the Persian table. Both dictionaries are rebuilt on each call and read no instance
        /// state.
        /// </summary>
        public int getDayOfWeek(DayOfWeek dayOfWeek, CalendarType calendarType)
        {
            var hashDayOfWeekForEnglish = new Dictionary<DayOfWeek, int>();
            var hashDayOfWeekForPersian = new Dictionary<DayOfWeek, int>();
            hashDayOfWeekForEnglish.Add(DayOfWeek.Saturday, 6);
            hashDayOfWeekForEnglish.Add(DayOfWeek.Sunday, 7);
            hashDayOfWeekForEnglish.Add(DayOfWeek.Monday, 1);
            hashDayOfWeekForEnglish.Add(DayOfWeek.Tuesday, 2);
            hashDayOfWeekForEnglish.Add(DayOfWeek.Wednesday, 3);
            hashDayOfWeekForEnglish.Add(DayOfWeek.Thursday, 4);
            hashDayOfWeekForEnglish.Add(DayOfWeek.Friday, 5);

            hashDayOfWeekForPersian.Add(DayOfWeek.Saturday, 1);
            hashDayOfWeekForPersian.Add(DayOfWeek.Sunday, 2);
            hashDayOfWeekForPersian.Add(DayOfWeek.Monday, 3);
            hashDayOfWeekForPersian.Add(DayOfWeek.Tuesday, 4);
            hashDayOfWeekForPersian.Add(DayOfWeek.Wednesday, 5);
            hashDayOfWeekForPersian.Add(DayOfWeek.Thursday, 6);
            hashDayOfWeekForPersian.Add(DayOfWeek.Friday, 7);


            return calendarType == CalendarType.English ? hashDayOfWeekForEnglish[dayOfWeek] : hashDayOfWeekForPersian[dayOfWeek];
        }


    }
}
