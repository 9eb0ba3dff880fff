/*
 * Holds the settings one validator run reads: a caller-set limit with extra limits, a comparison,
 * an operation, and Greedy and exact-infraction-time flags. It also holds a fixed set of driving,
 * working, break and rest limits that the constructor fills in. Callers change the settable part
 * for each check, while the fixed limits have private setters and are the same on every instance.
 * Clone makes an independent copy of the settable part, so one configured instance can be varied
 * per rule without touching others.
 */
using System;
using System.Collections.Generic;

namespace TachiFox3.Validation.ActivityValidation.Options
{
    public class DefaultValidationOptions : IValidationOption
    {
        public DefaultValidationOptions()
        {
            // Only the extra-limit list is created here; LimitingTimeSpan stays at zero, so a
            // validator that reads it compares against zero until a caller sets it.
            AdditionalLimitingTimespans = new List<TimeSpan>();
            Comparison = ValidationOptionComparison.None;
            Operation = ValidationOptionOperation.Sum;
            Greedy = false;
            GetExactInfractionTime = true;

            // From here on the values are constants of this class: nothing outside it can set
            // them, and Clone relies on the constructor to reproduce them.
            MaxSteeringPeriodWithoutBreak = new TimeSpan(4, 30, 00);

            MaxWorkingDayShort = new TimeSpan(6, 0, 0);
            MaxWorkingDayLong = new TimeSpan(9, 0, 0);

            MinBreakShort = new TimeSpan(0, 15, 0);
            MinBreakMedium = new TimeSpan(0, 30, 0);
            MinBreakLong = new TimeSpan(0, 45, 0);

            MaxDailySteeringTimeNormal = new TimeSpan(9, 0, 0);
            MaxDailySteeringTimeLong = new TimeSpan(10, 0, 0);

            MaxWeeklySteeringTime = new TimeSpan(56, 0, 0);
            Max2WeeklySteeringTime = new TimeSpan(90, 0, 0);
            // This is a count of occurrences per week, not a duration, as MaxWeeklyIdleTimesShort
            // below is.
            MaxWeeklySteeringTimesLong = 2;

            MaxWeeklyWorkingTime = new TimeSpan(60, 0, 0);

            MinDailyIdleTimeNormal = new TimeSpan(11, 0, 0);
            MinDailyIdleTimeShort = new TimeSpan(9, 0, 0);
            MaxWeeklyIdleTimesShort = 3;
            MinDailyIdleTimeShortPart1 = new TimeSpan(3, 0, 0);

            MaxWeekly26SteeringTime = new TimeSpan(48, 0, 0);
        }

        public TimeSpan LimitingTimeSpan { get; set; }
        public IList<TimeSpan> AdditionalLimitingTimespans { get; set; }
        public ValidationOptionComparison Comparison { get; set; }
        public ValidationOptionOperation Operation { get; set; }
        public bool Greedy { get; set; }
        public bool GetExactInfractionTime { get; set; }

        public TimeSpan MaxSteeringPeriodWithoutBreak { get; private set; }

        public TimeSpan MinBreakShort { get; private set; }
        public TimeSpan MinBreakMedium { get; private set; }
        public TimeSpan MinBreakLong { get; private set; }

        public TimeSpan MaxWorkingDayShort { get; private set; }
        public TimeSpan MaxWorkingDayLong { get; private set; }

        public TimeSpan MaxDailySteeringTimeNormal { get; private set; }
        public int MaxWeeklySteeringTimesLong { get; private set; }
        public TimeSpan MaxDailySteeringTimeLong { get; private set; }

        public TimeSpan MaxWeeklySteeringTime { get; private set; }
        public TimeSpan Max2WeeklySteeringTime { get; private set; }

        public TimeSpan MaxWeeklyWorkingTime { get; private set; }

        public TimeSpan MinDailyIdleTimeNormal { get; private set; }
        public TimeSpan MinDailyIdleTimeShort { get; private set; }

        public int MaxWeeklyIdleTimesShort { get; private set; }
        public TimeSpan MinDailyIdleTimeShortPart1 { get; private set; }

        public TimeSpan MaxWeekly26SteeringTime { get; private set; }


        public IValidationOption Clone()
        {
            // Copies only the six settable properties, and copies the extra-limit list into a new
            // List, so adding to the clone's list leaves the source unchanged.
            var options = new DefaultValidationOptions
            {
                LimitingTimeSpan = new TimeSpan(LimitingTimeSpan.Ticks),
                AdditionalLimitingTimespans = new List<TimeSpan>(this.AdditionalLimitingTimespans),
                Comparison = this.Comparison,
                Operation = this.Operation,
                Greedy = this.Greedy,
                GetExactInfractionTime = this.GetExactInfractionTime
            };

            return options;
        }
    }
}
