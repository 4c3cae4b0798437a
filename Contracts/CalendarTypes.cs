/*
 * Builds the current local time as a formatted string in either the Persian (Jalali) or the
 * Gregorian calendar. Both properties read DateTime.Now, copy each field into a fresh
 * HE_DatetimeWildCarded through its setters, set a clock status and format the result through
 * toStringWithVals. The Jalali path takes its daylight-saving status from isJalaliSummerTime,
 * while the Gregorian path leaves it not specified.
 */
using System;

namespace Contracts
{
    public class CalendarTypes
    {
        public static string NowJalali
        {
            get
            {
                System.Globalization.PersianCalendar pc = new System.Globalization.PersianCalendar();
                // The clock is read once, so every field below comes from the same instant.
                DateTime dt = DateTime.Now;

                var w_hEDateTime = new HE_DatetimeWildCarded();
                var byte_day = (byte)pc.GetDayOfMonth(dt);
                var byte_month = (byte)pc.GetMonth(dt);
                w_hEDateTime.Set_DayOfMonth(byte_day);
                w_hEDateTime.Set_Month(byte_month);
                // PersianCalendar years fit in a ushort, so this cast keeps the full year.
                w_hEDateTime.Set_Year((ushort)pc.GetYear(dt));
                var byte_hour = (byte)pc.GetHour(dt);
                w_hEDateTime.Set_Hour(byte_hour);
                w_hEDateTime.Set_Minute((byte)pc.GetMinute(dt));
                w_hEDateTime.Set_Second((byte)pc.GetSecond(dt));

                // Month and day alone decide the status: for example month 1 day 1 gives NORMAL,
                // and month 3 day 15 gives DaylightSavingActive.
                if (CalendarTypes.isJalaliSummerTime(byte_month, byte_day))
                {
                    w_hEDateTime.Set_clockStatus(HE_DatetimeWildCarded.ClockStatusEnum.DaylightSavingActive);
                }
                else
                {
                    w_hEDateTime.Set_clockStatus(HE_DatetimeWildCarded.ClockStatusEnum.NORMAL);

                }

                return CalendarTypes.toStringWithVals(w_hEDateTime);

            }
        }

        /// <summary>
        /// True from day 2 of month 1 through day 30 of month 6 inclusive, otherwise false: (1,1)
        /// false, (1,2) true, (5,31) true, (6,31) false, (7,1) false. Arguments are not
        /// range-checked.
        /// </summary>
        public static bool isJalaliSummerTime(byte persianMonth, byte persianDay)
        {
            if ((persianMonth == 1 && persianDay >= 2))
            {
                return true;
            }
            else if (persianMonth >= 2 && persianMonth <= 5)
            {
                return true;
            }
            else if ((persianMonth == 6 && persianDay <= 30))
            {
                return true;
            }
            return false;
        }

        public static string NowGreGorian
        {
            get
            {

                DateTime dt2 = DateTime.Now;

                var w_hEDateTime2 = new HE_DatetimeWildCarded();
                w_hEDateTime2.Set_DayOfMonth((byte)dt2.Day);
                w_hEDateTime2.Set_Month((byte)dt2.Month);
                w_hEDateTime2.Set_Year((ushort)dt2.Year);
                w_hEDateTime2.Set_Hour((byte)(dt2.Hour));
                w_hEDateTime2.Set_Minute((byte)dt2.Minute);
                w_hEDateTime2.Set_Second((byte)dt2.Second);
                // The Gregorian time carries no daylight-saving judgement, so its status is
                // NOTSPECIFIED.
                w_hEDateTime2.Set_clockStatus(HE_DatetimeWildCarded.ClockStatusEnum.NOTSPECIFIED);

                return CalendarTypes.toStringWithVals(w_hEDateTime2);

            }
        }

        /// <summary>
        /// Each overload returns the given object's own ToString, so the output layout is set by
        /// the HE type itself.
        /// </summary>
        public static string toStringWithVals(HE_DatetimeWildCarded hE_DatetimeWildCarded)
        {
            return hE_DatetimeWildCarded.ToString();
        }
        public static string toStringWithVals(HE_Datetime hE_Datetime)
        {
            return hE_Datetime.ToString();
        }
        public static string toStringWithVals(HE_Date hE_Date)
        {
            return hE_Date.ToString();
        }
        public static string toStringWithVals(HE_Time time)
        {
            return time.ToString();
        }
    }
}
