/*
 * Tests each daily, weekly and multi-week rule of the rule validator service on its own, with
 * default options or with only the limit changed through Limit. Weeks come from text plans, and
 * each test compares the rule's results, rendered by Describe, with the expected rule names,
 * states and dates.
 */
using System;
using System.Collections.Generic;
using TachiFox3.Common.Light.Models.Validation;
using TachiFox3.Validation.ActivityValidation.Options;
using TachiFox3.Validation.Services;
using Xunit;
using static TachiFox3.Validation.Tests.Activities;

namespace TachiFox3.Validation.Tests
{
    public class ValidationRuleValidatorServiceTests
    {
        /// <summary>
        /// Makes 12 h of work: 8 h of driving, 3 h 50 of work and the 10-minute break. Since the
        /// weekly working test fails at exactly 06:00 on Saturday, the break must count as work.
        /// </summary>
        private const string TwelveHours = "R6 D4 R0:10 D4 R0:50 W3:50 R5:10";

        private readonly IValidationRuleValidatorService _rules = new ValidationRuleValidatorService(new ActivityValidationHelperService());
        private readonly DefaultValidationOptions _options = new DefaultValidationOptions();

        private IValidationOption Limit(TimeSpan limit)
        {
            // Only LimitingTimeSpan differs from the defaults.
            return new DefaultValidationOptions { LimitingTimeSpan = limit };
        }

        [Fact]
        public void EveryRule_NullActivities_OneValidResult()
        {
            var results = new List<IValidationResult>();
            results.AddRange(_rules.ValidateDailySteeringTimeMax(null, _options));
            results.AddRange(_rules.ValidateDailySteeringTimeTwiceMax(null, _options));
            results.AddRange(_rules.ValidateWeeklySteeringTimeMax(null, _options));
            results.AddRange(_rules.Validate2WeeklySteeringTimeMax(null, _options));
            results.AddRange(_rules.ValidateWeeklyWorkingTimeMax(null, _options));
            results.AddRange(_rules.Validate26WeeklyAverageWorkingTimeMax(new List<IValidatableActivity>(), _options));
            results.AddRange(_rules.ValidateDailySteeringTimeBreakMin(null, _options));
            results.AddRange(_rules.ValidateDailyWorkingTimeBreakMin(null, _options));
            results.AddRange(_rules.ValidateDailyIdleTimeMin(null, null, _options));
            results.AddRange(_rules.ValidateDailyIdleTime3TimesMin(null, null, _options));

            // Ten calls give nine results: the two-week and 26-week rules add none, and the daily
            // working break rule adds two. The 26-week rule gets an empty list instead of null.
            Assert.Equal("DailySteeringTimeMax Valid; DailySteeringTimeTwiceMax Valid; WeeklySteeringTimeMax Valid; "
                + "WeeklyWorkingTimeMax Valid; DailySteeringIdleTimeMin Valid; DailyWorkingIdleTimeMin Valid; "
                + "DailyWorkingSplitIdleTimeMin Valid; ShortDailyIdlePeriodMin Valid; DailyIdlePeriodMin Valid", Describe(results));
        }

        [Fact]
        public void ValidateDailySteeringTimeMax_TenHoursAllowed_ElevenHoursInvalidAtTheTenthHour()
        {
            var week = Week(Monday, TenHours, WorkDay, ElevenHours);

            var results = _rules.ValidateDailySteeringTimeMax(week, Limit(_options.MaxDailySteeringTimeLong));

            // Monday's 10 h pass; Wednesday's 11 h fail at 17:30, when its tenth driving hour
            // ends.
            Assert.Equal("DailySteeringTimeMax Invalid 12-02 17:30", Describe(results));
        }

        /// <summary>
        /// The third day above 9 h, Thursday, fails when its ninth driving hour ends at 16:30. A
        /// single such day passes.
        /// </summary>
        [Theory]
        [InlineData(new[] { NineAndAHalfHours, NineAndAHalfHours, WorkDay, NineAndAHalfHours },
            "DailySteeringTimeTwiceMax Invalid 12-03 16:30")]
        [InlineData(new[] { WorkDay, WorkDay, NineAndAHalfHours }, "DailySteeringTimeTwiceMax Valid")]
        public void ValidateDailySteeringTimeTwiceMax_ThirdDayAboveNineHoursInvalid(string[] days, string expected)
        {
            var results = _rules.ValidateDailySteeringTimeTwiceMax(Week(Monday, days), _options);

            Assert.Equal(expected, Describe(results));
        }

        [Fact]
        public void ValidateWeeklySteeringTimeMax_SixDaysOfTenHours_InvalidAt56Hours()
        {
            var week = Week(Monday, TenHours, TenHours, TenHours, TenHours, TenHours, TenHours);

            var results = _rules.ValidateWeeklySteeringTimeMax(week, Limit(_options.MaxWeeklySteeringTime));

            // Five days give 50 h. Saturday's 4 h to 10:00 and 2 h from 10:45 reach 56 h at 12:45.
            Assert.Equal("WeeklySteeringTimeMax Invalid 12-05 12:45", Describe(results));
        }

        [Fact]
        public void Validate2WeeklySteeringTimeMax_TwoWeeksOfTenHourDays_InvalidAt90Hours()
        {
            var activities = Week(Monday, TenHours, TenHours, TenHours, TenHours, TenHours);
            activities.AddRange(Week(Monday.AddDays(7), TenHours, TenHours, TenHours, TenHours, TenHours));

            var results = _rules.Validate2WeeklySteeringTimeMax(activities, Limit(_options.Max2WeeklySteeringTime));

            // Monday to Thursday of both weeks make 90 h, so the first driving beyond them starts
            // on Friday 12-11 at 06:00.
            Assert.Equal("Weekly2SteeringTimeMax Invalid 12-11 06:00", Describe(results));
        }

        [Fact]
        public void ValidateWeeklyWorkingTimeMax_ShortBreaksCountAsWork_InvalidAfter60Hours()
        {
            var week = Week(Monday, TwelveHours, TwelveHours, TwelveHours, TwelveHours, TwelveHours, TwelveHours);

            var results = _rules.ValidateWeeklyWorkingTimeMax(week, Limit(_options.MaxWeeklyWorkingTime));

            // Five 12 h days reach 60 h, so Saturday's first work at 06:00 is reported.
            Assert.Equal("WeeklyWorkingTimeMax Invalid 12-05 06:00", Describe(results));
        }

        [Fact]
        public void Validate26WeeklyAverageWorkingTimeMax_AverageAbove48Hours_InvalidFromThatWeek()
        {
            var activities = Week(Monday);
            activities.AddRange(Week(Monday.AddDays(7), TwelveHours, TwelveHours, TwelveHours, TwelveHours, TwelveHours));

            var results = _rules.Validate26WeeklyAverageWorkingTimeMax(activities, _options);

            // The second week's long days push the average up, and the failure is dated at that
            // week's Monday.
            Assert.Equal("Weekly26SteeringTimeMax Invalid 12-07 00:00", Describe(results));
        }

        [Fact]
        public void Validate26WeeklyAverageWorkingTimeMax_WeekWithoutActivities_AverageStillChecked()
        {
            const string FourteenHours = "R6 W14 R4";
            var activities = Week(Monday, FourteenHours, FourteenHours, FourteenHours, FourteenHours, FourteenHours, FourteenHours, FourteenHours);
            activities.AddRange(Week(Monday.AddDays(14)));

            var results = _rules.Validate26WeeklyAverageWorkingTimeMax(activities, _options);

            // Seven 14 h days, then a week with no activities, then a reference week, give three
            // invalid results. The empty week's date prints as 01-01 00:00.
            Assert.Equal("Weekly26SteeringTimeMax Invalid 11-30 00:00; Weekly26SteeringTimeMax Invalid 01-01 00:00; "
                + "Weekly26SteeringTimeMax Invalid 12-14 00:00", Describe(results));
        }

        [Theory]
        [InlineData("R6 D2 R0:15 D2 R0:30 D4 R9:15", "DailySteeringIdleTimeMin Valid")]
        [InlineData("R6 D6 R1 D4 R7", "DailySteeringIdleTimeMin Invalid 11-30 10:30")]
        [InlineData("R6 D3 R0:10 D3 R0:45 D2 R9:05", "DailySteeringIdleTimeMin Invalid 11-30 10:40")]
        public void ValidateDailySteeringTimeBreakMin_FourAndAHalfHoursNeedA45MinuteBreak(string monday, string expected)
        {
            // Breaks of 15 and 30 minutes together pass, and 6 h of driving fail at 10:30. A
            // 10-minute break does not count, so 3 h plus 1.5 h after 09:10 fail at 10:40.
            var results = _rules.ValidateDailySteeringTimeBreakMin(Week(Monday, monday), _options);

            Assert.Equal(expected, Describe(results));
        }

        [Theory]
        [InlineData("R6 W7 R11", "DailyWorkingRest Invalid 11-30 12:00; ")]
        [InlineData("R6 W4 R0:15 W3 R10:45", "DailyWorkingRest Invalid 11-30 12:15; ")]
        [InlineData("R6 W5 R0:30 W5 R7:30", "DailyDrivingRest Invalid 11-30 15:30; ")]
        [InlineData("R6 W5 R0:45 W5 R7:15", "")]
        public void ValidateDailyWorkingTimeBreakMin_SixAndNineHoursNeed30And45MinutesOfBreak(string monday, string expected)
        {
            // Tuesday to Friday are plain rest, so only Monday's plan matters. Six hours of work
            // without 30 minutes of break fail at 12:00 or 12:15, and 9 h with only 30 minutes
            // fail at 15:30 under DailyDrivingRest. The two summary results follow in every case.
            var results = _rules.ValidateDailyWorkingTimeBreakMin(Week(Monday, monday, "R24", "R24", "R24", "R24"), _options);

            Assert.Equal(expected + "DailyWorkingIdleTimeMin Valid; DailyWorkingSplitIdleTimeMin Valid", Describe(results));
        }

        [Fact]
        public void ValidateDailyIdleTimeMin_EightHoursOfRest_Invalid()
        {
            // Available time until 22:00 leaves only 8 h of rest before Tuesday 06:00.
            var week = Week(Monday, "R6 D4 R0:45 D4 W1:15 A6 R2");

            var results = _rules.ValidateDailyIdleTimeMin(week, Week(Monday.AddDays(7)), _options);

            Assert.Equal("ShortDailyIdlePeriodMin Invalid 11-30 00:00", Describe(results));
        }

        [Theory]
        [InlineData(3, "DailyIdlePeriodMin Valid")]
        [InlineData(4, "DailyIdlePeriodMin Invalid 12-03 00:00")]
        public void ValidateDailyIdleTime3TimesMin_FourthRestUnder11HoursInvalid(int shortRests, string expected)
        {
            var days = new string[5];
            for (var i = 0; i < 5; i++)
            {
                // Each short day rests 10 h from 20:00, and each work day 14 h from 16:00. Three
                // short rests pass; the fourth, Thursday's, fails.
                days[i] = i < shortRests ? "R6 D4 R0:45 D4 W1:15 A4 R4" : WorkDay;
            }

            var results = _rules.ValidateDailyIdleTime3TimesMin(Week(Monday, days), Week(Monday.AddDays(7)), _options);

            Assert.Equal(expected, Describe(results));
        }
    }
}
