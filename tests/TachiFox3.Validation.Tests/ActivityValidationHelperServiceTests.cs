/*
 * Checks how the helper service cuts activity lists into calendar days, 24-hour periods, rest
 * periods and calendar weeks, and how it merges, fills, splits and trims activities. Each test
 * builds activities from text plans and renders the helper's output with Periods or Describe. The
 * expected strings therefore also fix start times, durations and order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TachiFox3.Common.Light.Models;
using TachiFox3.Common.Light.Models.Validation;
using TachiFox3.Validation.ActivityValidation.Options;
using TachiFox3.Validation.ActivityValidation.Periods;
using TachiFox3.Validation.Services;
using Xunit;
using static TachiFox3.Validation.Tests.Activities;

namespace TachiFox3.Validation.Tests
{
    public class ActivityValidationHelperServiceTests
    {
        private readonly IActivityValidationHelperService _helper = new ActivityValidationHelperService();

        private static string Periods(IEnumerable<IPeriod> periods)
        {
            return string.Join(" | ", periods.Select(x => $"{x.StartDateUTC:ddd HH:mm}-{x.EndDateUTC:ddd HH:mm} {x.Duration.TotalHours}h"));
        }

        [Fact]
        public void CalendarDays_PartialDays_FilledWithRestToMidnight()
        {
            // The plan runs from Tuesday 08:00 to Wednesday 02:00: driving to 10:00, break to
            // 10:45, driving to 14:45, work to 16:00, then 10 h of rest. That rest is split at
            // midnight and both days are padded with breaks, while GetCalendarDay starts at the
            // first activity.
            var activities = Day(At(1, 8), "D2 R0:45 D4 W1:15 R10");

            var days = _helper.GetCalendarDays(activities);

            Assert.Equal("Tue 00:00-Wed 00:00 24h | Wed 00:00-Thu 00:00 24h", Periods(days));
            Assert.Equal("Break Tue 00:00-Tue 08:00 8h", Describe(days[0].Activities.Take(1)));
            Assert.Equal("Break Wed 00:00-Wed 02:00 2h; Break Wed 02:00-Thu 00:00 22h", Describe(days[1].Activities));
            Assert.Equal("Tue 08:00-Wed 00:00 16h", Periods(new[] { _helper.GetCalendarDay(activities) }));
        }

        [Fact]
        public void TwentyFourHourPeriods_StartAtTheFirstWorkAndEndAfterTheDailyRest()
        {
            var activities = Week(Monday, WorkDay, "R6 D4 R0:45 D4 W1:15 A6 R2", "R24", "R24", "R24");

            Assert.Equal("Mon 06:00-Tue 06:00 24h | Tue 06:00-Wed 06:00 24h", Periods(_helper.Get24HourPeriods(activities, false)));
            // With true, Monday's period ends Tuesday 03:00, 11 h after work ends at 16:00.
            // Tuesday's ends Wednesday 07:00, 9 h after the available time ends at 22:00, which
            // makes it 25 h long.
            Assert.Equal("Mon 06:00-Tue 03:00 21h | Tue 06:00-Wed 07:00 25h", Periods(_helper.Get24HourPeriods(activities, true)));
            // Monday's work day has six activities, so Skip(6) starts the list at Tuesday.
            Assert.Equal("Tue 06:00-Wed 06:00 24h", Periods(new[] { _helper.Get24HourPeriod(activities.Skip(6).ToList(), false) }));
        }

        [Fact]
        public void DailyIdlePeriods_RestAfterEach24HourPeriod_EmptyForDaysWithoutWork()
        {
            var activities = Week(Monday, WorkDay, "R6 D4 R0:45 D4 W1:15 A4 R4", "R24", "R24", "R24", "R24", "R24");

            var periods = _helper.GetDailyIdlePeriods(activities);

            // Monday's rest runs from 16:00 into Tuesday's leading 6 h. Tuesday's rest from 20:00
            // stops at Wednesday 06:00, and days without work yield empty periods at their
            // midnight.
            Assert.Equal("Mon 16:00-Tue 06:00 14h | Tue 20:00-Wed 06:00 10h | Wed 00:00-Wed 00:00 0h | Thu 00:00-Thu 00:00 0h | "
                + "Fri 00:00-Fri 00:00 0h | Sat 00:00-Sat 00:00 0h | Sun 00:00-Sun 00:00 0h", Periods(periods));
            // The period's duration is the rest inside it, 3 h plus 10 h, not the 18 h from the
            // first break at 10:00 to Tuesday 04:00.
            Assert.Equal("Mon 10:00-Tue 04:00 13h", Periods(new[] { _helper.GetDailyIdlePeriod(Day(At(0, 6), "D4 R3 D4 W1 R10")) }));
        }

        [Fact]
        public void CalendarWeek_FilledFromMondayAndCutAtTheNextMonday()
        {
            // The closing 160 h of rest would reach the next Monday 08:00, so cutting at Monday
            // midnight leaves 152 h. The time before Monday 06:00 is filled with a break.
            var week = _helper.GetCalendarWeek(Day(At(0, 6), "D4 R0:45 D4 W1:15 R160"), null, null);

            Assert.Equal("Mon 00:00-Mon 00:00 168h", Periods(new[] { week }));
            Assert.Equal("Break Mon 00:00-Mon 06:00 6h", Describe(week.Activities.Take(1)));
            Assert.Equal("Break Mon 16:00-Mon 00:00 152h", Describe(week.Activities.Skip(5)));
            // A rest that began Sunday 22:00 is cut at the start of the week. A week whose
            // activities start on Wednesday gets a 54 h break from Monday midnight.
            Assert.Equal("Break Mon 00:00-Mon 06:00 6h", Describe(_helper.GetCalendarWeek(Day(At(-1, 20), "D2 R8 D4 R158"), null, null).Activities.Take(1)));
            Assert.Equal("Break Mon 00:00-Wed 06:00 54h", Describe(_helper.GetCalendarWeek(Day(At(2, 6), "D4 R110"), null, null).Activities.Take(1)));
        }

        [Fact]
        public void WeeklyIdlePeriods_ShortUnder45Hours()
        {
            var activities = Day(At(4, 16), "R32 D4 R48");

            var periods = _helper.GetWeeklyIdlePeriods(activities).Cast<WeeklyIdlePeriod>().ToList();

            Assert.Equal("Fri 16:00-Sun 00:00 32h | Sun 04:00-Tue 04:00 48h", Periods(periods));
            // The 32 h rest from Friday 16:00 to Sunday 00:00 is flagged short; the 48 h rest is
            // not.
            Assert.Equal(new[] { true, false }, periods.Select(x => x.IsShort));
        }

        [Fact]
        public void Merging_JoinsSuccessorsOfOneTypeOrOfWork_CopiesLeaveTheSource()
        {
            IList<IValidatableActivity> activities = Day(At(0, 6), "D2 D2 R0:10 W1 R0:30 A1");
            var source = Describe(activities);

            Assert.Equal("Driving Mon 06:00-Mon 10:00 4h; Break Mon 10:00-Mon 10:10 0.16666666666666666h; Working Mon 10:10-Mon 11:10 1h; "
                + "Break Mon 11:10-Mon 11:40 0.5h; Available Mon 11:40-Mon 12:40 1h", Describe(_helper.MergeActivitiesAndCopy(activities)));
            // Plain merging only joins the two 2 h drives. Working merging also absorbs the
            // 10-minute break and the work into the drive, keeping the first type, but leaves the
            // 30-minute break and the available time apart.
            Assert.Equal("Driving Mon 06:00-Mon 11:10 5.166666666666667h; Break Mon 11:10-Mon 11:40 0.5h; Available Mon 11:40-Mon 12:40 1h",
                Describe(_helper.MergeWorkingActivitiesAndCopy(activities)));
            // The AndCopy methods must leave the source list as it was.
            Assert.Equal(source, Describe(activities));
            Assert.Equal("Break Mon 00:00-Mon 06:00 6h; Driving Mon 06:00-Mon 11:00 5h", Describe(_helper.MergeWorkingActivitiesAndCopy(Day(Monday, "R6 D4 W1"))));

            // The ref forms replace the list: six activities become five, then three.
            _helper.MergeActivities(ref activities);
            Assert.Equal(5, activities.Count);
            _helper.MergeWorkingActivities(ref activities);
            Assert.Equal(3, activities.Count);
        }

        [Fact]
        public void FillWithBreaks_CoversTheDuration_SplitAtMidnightWhenAsked()
        {
            var activities = Day(At(1, 6), "D4");

            // The copy is taken before the in-place call changes activities, so it still sees the
            // single drive.
            var copy = _helper.FillWithBreaksAndCopy(activities, Monday, At(3, 0), false);
            _helper.FillWithBreaks(activities, Monday, At(3, 0), true);

            Assert.Equal("Break Mon 00:00-Tue 06:00 30h; Driving Tue 06:00-Tue 10:00 4h; Break Tue 10:00-Thu 00:00 38h", Describe(copy));
            // With true, each filling break is split at midnight into 24 h, 6 h, 14 h and 24 h
            // pieces.
            Assert.Equal("Break Mon 00:00-Tue 00:00 24h; Break Tue 00:00-Tue 06:00 6h; Driving Tue 06:00-Tue 10:00 4h; "
                + "Break Tue 10:00-Wed 00:00 14h; Break Wed 00:00-Thu 00:00 24h", Describe(activities));
        }

        [Fact]
        public void FillWithMissingActivities_FillsGapsAndDaysWithoutActivity()
        {
            var activities = Day(At(1, 6), "D4");
            activities.AddRange(Day(At(1, 12), "D4"));

            var filled = _helper.FillWithMissingActivities(activities, Monday, At(2, 0));

            // Only the gap between the drives and the days with no activity are filled, not
            // Tuesday before 06:00 or after 16:00. Wednesday is filled although the end passed is
            // its midnight.
            Assert.Equal("Break Mon 00:00-Tue 00:00 24h; Driving Tue 06:00-Tue 10:00 4h; Break Tue 10:00-Tue 12:00 2h; "
                + "Driving Tue 12:00-Tue 16:00 4h; Break Wed 00:00-Thu 00:00 24h", Describe(filled));
        }

        [Fact]
        public void Splitting_AtMidnightOrAfterATimeOfTheNextDay()
        {
            var rest = Activity(At(0, 20), TimeSpan.FromHours(10), ActivityType.Break);

            // The 10 h rest from Monday 20:00 splits at midnight into 4 h and 6 h, or at 02:00 the
            // next day into 6 h and 4 h.
            Assert.Equal("Break Mon 20:00-Tue 00:00 4h; Break Tue 00:00-Tue 06:00 6h", Describe(_helper.SplitActivity(rest, TimeSpan.FromHours(24))));
            Assert.Equal("Break Mon 20:00-Tue 02:00 6h; Break Tue 02:00-Tue 06:00 4h", Describe(_helper.SplitActivityAfterTimeSpan(rest, TimeSpan.FromHours(2))));
        }

        [Theory]
        [InlineData(ValidationOptionDurationTrimMode.FillOrTrimBoth, "Driving Mon 08:00-Mon 10:00 2h; Break Mon 10:00-Mon 14:00 4h; Break Mon 14:00-Mon 16:00 2h")]
        [InlineData(ValidationOptionDurationTrimMode.TrimBoth, "Driving Mon 08:00-Mon 10:00 2h; Break Mon 10:00-Mon 14:00 4h")]
        [InlineData(ValidationOptionDurationTrimMode.FillBoth, "Driving Mon 06:00-Mon 10:00 4h; Break Mon 10:00-Mon 14:00 4h; Break Mon 14:00-Mon 16:00 2h")]
        [InlineData(ValidationOptionDurationTrimMode.None, "Driving Mon 06:00-Mon 10:00 4h; Break Mon 10:00-Mon 14:00 4h")]
        public void GetActivitiesForDuration_FillsOrTrimsToTheDuration(ValidationOptionDurationTrimMode mode, string expected)
        {
            // The activities are driving 06:00-10:00 and rest 10:00-14:00, measured against a
            // window from 08:00 to 16:00. Trimming cuts the drive to start at 08:00, and filling
            // adds a 2 h break up to 16:00.
            var activities = Day(At(0, 6), "D4 R4");

            Assert.Equal(expected, Describe(_helper.GetActivitiesForDuration(activities, At(0, 8), At(0, 16), mode)));
        }

        [Fact]
        public void WorkAndBreaks_ShortBreaksCountAsWork_RoundBreakToTheBreakSteps()
        {
            var activities = Day(At(0, 6), "D4 R0:10 A1 W1 R0:45 D1");
            var options = new DefaultValidationOptions();

            // Available time and the 45-minute break are left out, while the 10-minute break stays
            // among the work.
            Assert.Equal("Driving Mon 06:00-Mon 10:00 4h; Break Mon 10:00-Mon 10:10 0.16666666666666666h; Working Mon 11:10-Mon 12:10 1h; "
                + "Driving Mon 12:55-Mon 13:55 1h", Describe(_helper.GetWorkActivities(activities, options)));
            Assert.Equal(5, _helper.GetWorkTime(activities).Count);
            // Breaks of 10, 20, 40 and 50 minutes round down to 0, 15, 30 and 45. A 600-minute
            // break gives 45 with false and 0 with true.
            Assert.Equal(new[] { 0, 15, 30, 45, 45, 0 }, new[] { 10, 20, 40, 50, 600, 600 }.Select((minutes, i) =>
                (int)_helper.RoundBreak(Activity(Monday, TimeSpan.FromMinutes(minutes), ActivityType.Break), options, i == 5).TotalMinutes));
            Assert.True(_helper.WorkedOnSunday(Day(At(6, 0), "R6 D4 R14"), At(6, 0)));
            Assert.False(_helper.WorkedOnSunday(Day(At(6, 0), "R24"), At(6, 0)));
        }
    }
}
