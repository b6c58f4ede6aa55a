using System;

namespace Melvetor.Squid.Lite.Extensions
{
    public static partial class DateTimeExtensions
    {
        /// <summary>
        /// The value as UTC: a local time is converted, an unspecified one is taken to be UTC
        /// already.
        /// </summary>
        public static DateTime InUtcTime(this DateTime dateTime)
        {
            switch (dateTime.Kind)
            {
                case DateTimeKind.Local:
                    return dateTime.ToUniversalTime();
                case DateTimeKind.Unspecified:
                    return DateTime.SpecifyKind(dateTime, DateTimeKind.Utc);
                default:
                    return dateTime;
            }
        }
    }
}
