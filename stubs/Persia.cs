// Stand-in for the Persia library (Persian calendar conversion): Calendar.ConvertToPersian and the date it returns.
using System;
using System.Globalization;

namespace Persia
{
    public static class Calendar
    {
        public static PersianDate ConvertToPersian(DateTime dateTime)
        {
            PersianCalendar pc = new PersianCalendar();
            if (dateTime < pc.MinSupportedDateTime)
            {
                // Before the first Persian year: the same day of a supported year, the year shifted back.
                var shifted = new DateTime(2001, dateTime.Month, Math.Min(dateTime.Day, DateTime.DaysInMonth(2001, dateTime.Month)));
                return new PersianDate(pc.GetYear(shifted) - (2001 - dateTime.Year), pc.GetMonth(shifted), pc.GetDayOfMonth(shifted));
            }
            return new PersianDate(pc.GetYear(dateTime), pc.GetMonth(dateTime), pc.GetDayOfMonth(dateTime));
        }
    }

    public class PersianDate
    {
        public PersianDate(int year, int month, int day)
        {
            ArrayType = new int[] { year, month, day };
        }

        /// <summary>
        /// Year, month and day of month, in that order.
        /// </summary>
        public int[] ArrayType { get; }
    }
}
