using System;
using System.Collections.Generic;

namespace TachiFox3.Common.Light.Extensions
{
    public static class TimeExtensions
    {
        /// <summary>
        /// Returns each date from start to end, both included.
        /// </summary>
        public static List<DateTime> getDaysBetweenDates(this DateTime start, DateTime end)
        {
            var days = new List<DateTime>();

            for (var day = start.Date; day <= end.Date; day = day.AddDays(1))
            {
                days.Add(day);
            }

            return days;
        }

        /// <summary>
        /// Returns the time span as "HH:mm".
        /// </summary>
        public static string ToHourMinuteString(this TimeSpan timeSpan)
        {
            return timeSpan.ToString(@"hh\:mm");
        }
    }
}
