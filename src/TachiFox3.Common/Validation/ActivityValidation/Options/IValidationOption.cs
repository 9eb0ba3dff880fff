/*
 * Defines the options contract that validators receive: six read-write properties that vary per
 * check, a set of read-only limits, and Clone for copying a configured instance.
 */
using System;
using System.Collections.Generic;

namespace TachiFox3.Validation.ActivityValidation.Options
{
    public interface IValidationOption
    {
        TimeSpan LimitingTimeSpan { get; set; }
        IList<TimeSpan> AdditionalLimitingTimespans { get; set; }
        ValidationOptionComparison Comparison { get; set; }
        ValidationOptionOperation Operation { get; set; }
        bool Greedy { get; set; }
        bool GetExactInfractionTime { get; set; }

        /// <summary>
        /// These have no setters, so code holding only this interface cannot change the limits.
        /// </summary>
        TimeSpan MaxSteeringPeriodWithoutBreak { get; }

        TimeSpan MinBreakShort { get; }
        TimeSpan MinBreakMedium { get; }
        TimeSpan MinBreakLong { get; }
        TimeSpan MaxWorkingDayShort { get; }
        TimeSpan MaxWorkingDayLong { get; }
        TimeSpan MaxDailySteeringTimeNormal { get; }
        int MaxWeeklySteeringTimesLong { get; }
        TimeSpan MaxDailySteeringTimeLong { get; }
        TimeSpan MaxWeeklySteeringTime { get; }
        TimeSpan Max2WeeklySteeringTime { get; }
        TimeSpan MaxWeeklyWorkingTime { get; }
        TimeSpan MinDailyIdleTimeNormal { get; }
        TimeSpan MinDailyIdleTimeShort { get; }
        int MaxWeeklyIdleTimesShort { get; }
        TimeSpan MinDailyIdleTimeShortPart1 { get; }
        TimeSpan MaxWeekly26SteeringTime { get; }

        /// <summary>
        /// Returns a new instance, so callers can adjust per-check settings without altering the
        /// one they copied.
        /// </summary>
        IValidationOption Clone();
    }
}
