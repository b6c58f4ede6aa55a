using Melvetor.Squid.Lite.Extensions;
using System;
using System.Globalization;
using System.Linq;

namespace Navigator.SharedKernel.GlobalHelpers
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// Returns the first day of the week that the specified
        /// date is in using the current culture. 
        /// </summary>
        /// <param name="dayInWeek">Week Of</param>
        /// <returns></returns>
        public static DateTime GetFirstDayOfWeek(this DateTime dayInWeek)
        {
            CultureInfo defaultCultureInfo = CultureInfo.CurrentCulture;
            return GetFirstDayOfWeek(dayInWeek, defaultCultureInfo);
        }

        /// <summary>
        /// Returns the last day of the week that the specified
        /// date is in the using the current culture.
        /// </summary>
        /// <param name="dayInWeek">Week Of</param>
        /// <returns></returns>
        public static DateTime GetLastDayOfWeek(this DateTime dayInWeek)
        {
            CultureInfo defaultCultureInfo = CultureInfo.CurrentCulture;
            return GetLastDayOfWeek(dayInWeek, defaultCultureInfo);
        }

        /// <summary>
        /// Returns the first day of the week that the specified date 
        /// is in. 
        /// </summary>
        /// <param name="dayInWeek">Week Of</param>
        /// <param name="cultureInfo"></param>
        /// <returns></returns>
        public static DateTime GetFirstDayOfWeek(this DateTime dayInWeek,
        CultureInfo cultureInfo)
        {
            // Offset back to the culture's first weekday; a positive result means that weekday
            // falls later in the week, so step back 7. Example: FirstDayOfWeek Monday (1), date a
            // Sunday (0): 1 - 0 = 1, becomes -6, giving the previous Monday.
            var day = (int)cultureInfo.DateTimeFormat.FirstDayOfWeek - (int)dayInWeek.DayOfWeek;
            if (day > 0) day -= 7;
            // AddDays keeps the time of day, so the result is not midnight.
            return dayInWeek.AddDays(day);
        }

        /// <summary>
        /// Returns the last day of the week that the specified date is in.
        /// </summary>
        /// <param name="dayInWeek">Week Of</param>
        /// <param name="cultureInfo"></param>
        /// <returns></returns>
        public static DateTime GetLastDayOfWeek(this DateTime dayInWeek,
        CultureInfo cultureInfo)
        {
            // Always six days after the week start, also keeping the time of day.
            return dayInWeek.GetFirstDayOfWeek(cultureInfo).AddDays(6);
        }

        /// <summary>
        /// Convert date from utc to the given time zone
        /// </summary>
        /// <param name="dateTime"></param>
        /// <param name="timeZoneId"></param>
        /// <returns></returns>
        public static DateTime ConvertDateTimeToTimeZone(this System.DateTime dateTime, string timeZoneId)
        {
            // A null or empty id leaves the value in UTC rather than failing the lookup; an
            // unknown id throws from FindSystemTimeZoneById.
            if (!string.IsNullOrEmpty(timeZoneId))
            {
                return TimeZoneInfo.ConvertTime(dateTime.InUtcTime(), TimeZoneInfo.FindSystemTimeZoneById(timeZoneId));
            }
            else
            {
                return dateTime.InUtcTime();
            }
        }

        /// <summary>
        /// Convert date from utc to the given time zone
        /// </summary>
        /// <param name="dateTime"></param>
        /// <param name="timeZone"></param>
        /// <returns></returns>
        public static DateTime ConvertDateTimeToTimeZone(this System.DateTime dateTime, TimeZoneInfo timeZone)
        {
            return TimeZoneInfo.ConvertTime(dateTime.InUtcTime(), timeZone);
        }

        public static TimeZoneInfo GetCustomTimeZoneFromOffset(this TimeSpan baseUtcOffset)
        {
            // A fresh Guid as the id, so every call yields a distinct zone with no daylight-saving
            // rules.
            var name = Guid.NewGuid().ToString();
            var displayName = $"Torrimex Current TimeZone";
            var standardDisplayName = $"Torrimex Current TimeZone";
            return TimeZoneInfo.CreateCustomTimeZone(name, baseUtcOffset, displayName, standardDisplayName);
        }
    }
}
