/*
 * Exercises single validators directly, each built with new and, where needed, a helper service,
 * on one day or week of plan activities. Options and AtMost set the limit, comparison and
 * operation, while other tests use the defaults. Results are compared through Describe.
 */
using System;
using System.Collections.Generic;
using TachiFox3.Common.Light.Models;
using TachiFox3.Common.Light.Models.Validation;
using TachiFox3.Validation.ActivityValidation.Options;
using TachiFox3.Validation.ActivityValidation.Validators.Basic;
using TachiFox3.Validation.ActivityValidation.Validators.Extended;
using TachiFox3.Validation.Services;
using Xunit;
using static TachiFox3.Validation.Tests.Activities;

namespace TachiFox3.Validation.Tests
{
    public class ValidatorTests
    {
        /// <summary>
        /// Gives 12 h of work a day: 8 h of driving and 4 h of work, with both 45-minute breaks
        /// outside it.
        /// </summary>
        private const string TwelveHours = "R6 D4 R0:45 D4 R0:45 W4 R4:30";

        private readonly DefaultValidationOptions _options = new DefaultValidationOptions();

        private static IValidationOption Options(TimeSpan limit, ValidationOptionComparison comparison, ValidationOptionOperation operation)
        {
            return new DefaultValidationOptions { LimitingTimeSpan = limit, Comparison = comparison, Operation = operation };
        }

        private static IValidationOption AtMost(double hours)
        {
            // AtMost asks for a sum compared as less than or equal to the given hours.
            return Options(TimeSpan.FromHours(hours), ValidationOptionComparison.LessThanOrEqualTo, ValidationOptionOperation.Sum);
        }

        [Theory]
        [InlineData(7, ValidationOptionOperation.Sum, ValidationOptionComparison.LessThanOrEqualTo, ActivityType.Driving, "BasicValidator Invalid 11-30 13:45")]
        [InlineData(8, ValidationOptionOperation.Sum, ValidationOptionComparison.LessThanOrEqualTo, ActivityType.Driving, "BasicValidator Valid")]
        [InlineData(9, ValidationOptionOperation.Single, ValidationOptionComparison.GreaterThanOrEqualTo, ActivityType.Break, "BasicValidator Invalid 11-30 00:00")]
        [InlineData(8, ValidationOptionOperation.Single, ValidationOptionComparison.GreaterThanOrEqualTo, ActivityType.Break, "BasicValidator Valid")]
        public void BasicValidator_SumsOrChecksSingleActivitiesOfItsTypes(double hours, ValidationOptionOperation operation,
            ValidationOptionComparison comparison, ActivityType type, string expected)
        {
            // On WorkDay, driving reaches 7 h at 13:45: 4 h to 10:00, then 3 h from 10:45. The
            // longest single rest is 8 h, so a 9 h minimum fails, dated 00:00.
            var results = new BasicValidator(type).Validate(Day(Monday, WorkDay), Options(TimeSpan.FromHours(hours), comparison, operation), ValidationRule.None);

            Assert.Equal(expected, Describe(results));
        }

        [Fact]
        public void BasicValidator_SingleWithoutActivities_Invalid()
        {
            var options = Options(TimeSpan.FromHours(9), ValidationOptionComparison.GreaterThanOrEqualTo, ValidationOptionOperation.Single);

            var results = new BasicValidator(ActivityType.Break).Validate(new List<IValidatableActivity>(), options, ValidationRule.None);

            // Without activities, a Single check fails with a date that prints as 01-01 00:00.
            Assert.Equal("BasicValidator Invalid 01-01 00:00", Describe(results));
        }

        [Theory]
        [InlineData(WorkDay, ValidationOptionOperation.Sum, "DailySteeringTime Valid")]
        [InlineData(NineAndAHalfHours, ValidationOptionOperation.Sum, "DailySteeringTime Invalid 11-30 16:30")]
        [InlineData(NineAndAHalfHours, ValidationOptionOperation.Single, "DailySteeringTime Valid")]
        public void DailySteeringTimeValidator_NineHoursADay_OperationKept(string day, ValidationOptionOperation operation, string expected)
        {
            var options = new DefaultValidationOptions { Operation = operation };

            // Nine and a half hours summed fail at 16:30, when the ninth hour ends. With Single,
            // no drive lasts more than 4 h, so it passes.
            var results = new DailySteeringTimeValidator().Validate(Day(Monday, day), options, ValidationRule.DailySteeringTime);

            Assert.Equal(expected, Describe(results));
        }

        [Theory]
        [InlineData(new[] { ElevenHours, ElevenHours, WorkDay, ElevenHours }, "DailySteeringTime Invalid 12-03 17:30")]
        [InlineData(new[] { ElevenHours, WorkDay, ElevenHours }, "")]
        public void DailySteeringTimeBigger10Validator_ThirdDayAboveTenHours(string[] days, string expected)
        {
            // A third day above 10 h fails at 17:30 that Thursday. Two such days produce no result
            // at all.
            var results = new DailySteeringTimeBigger10Validator().Validate(Week(Monday, days), _options, ValidationRule.None);

            Assert.Equal(expected, Describe(results));
        }

        [Theory]
        [InlineData("R6 D4 R0:45 D4 W0:45 R8:30", "None Valid")]
        [InlineData(WorkDay, "None Invalid 11-30 00:00")]
        public void DailyWorkingTimeBigger2x9Validator_NineHoursOfWorkADay(string day, string expected)
        {
            // Eight hours of driving plus 45 minutes of work pass; WorkDay's 8 h plus 1 h 15 fail.
            var results = new DailyWorkingTimeBigger2x9Validator().Validate(Day(Monday, day), _options, ValidationRule.None);

            Assert.Equal(expected, Describe(results));
        }

        [Fact]
        public void WorkingTimeValidator_CountsSecondDriverAndShortBreaks()
        {
            var results = new WorkingTimeValidator().Validate(Day(Monday, "R6 D4 R0:10 D4 S0:50 R9"), AtMost(8.9), ValidationRule.WeeklyWorkingTimeMax);

            // Four hours, plus 10 minutes, plus 4 h, plus 50 minutes of second driver make 9 h,
            // above 8.9. The failure therefore shows that both the short break and the second
            // driver are counted.
            Assert.Equal("WeeklyWorkingTimeMax Invalid 11-30 00:00", Describe(results));
        }

        [Theory]
        [InlineData("D4 R0:45 D4 W1:15 A4 R10", "DailyIdleTime Invalid 12-01 06:00")]
        [InlineData("D4 R3 D4 W1:15 R9", "DailyIdleTime Valid")]
        [InlineData("D4 R0:45 D4 W1:15 R8", "DailyIdleTime Invalid 11-30 00:00")]
        public void DailyIdleTimeValidator_RestUnder11HoursNeedsAThreeHourPart(string day, string expected)
        {
            // Each plan starts Monday 06:00. A 10 h rest from 20:00 fails at Tuesday 06:00, a 3 h
            // plus 9 h split passes, and an 8 h rest from 16:00 fails at 00:00.
            var results = new DailyIdleTimeValidator().Validate(Day(At(0, 6), day), _options, ValidationRule.Undefined);

            Assert.Equal(expected, Describe(results));
        }

        [Theory]
        [InlineData("R6 D3 R0:15 D2 R0:15 D2 R10:30", "DailySteeringIdleTimeMin Invalid 11-30 10:45")]
        [InlineData("R19 D1 W0:10 D4:30 R0:45 D1 R10", "DailySteeringIdleTimeMin Invalid 11-30 23:40")]
        [InlineData("R18:15 D3 W0:15 D2:30", "DailySteeringIdleTimeMin Invalid 11-30 23:00")]
        public void DailySteeringIdleTimeValidator_InvalidAtFourAndAHalfHours_AlsoAcrossMidnightAndAtTheEnd(string day, string expected)
        {
            var validator = new DailySteeringIdleTimeValidator(new ActivityValidationHelperService());

            // In the first case the 15-minute break at 09:00 does not reset the count, so 4.5 h
            // end at 10:45. In the second, 10 minutes of work do not break the driving, so 4.5 h
            // end at 23:40. In the third, a drive cut off by the end of the list fails at 23:00.
            var results = validator.Validate(Day(Monday, day), _options, ValidationRule.DailySteeringIdleTimeMin);

            Assert.Equal(expected, Describe(results));
        }

        [Fact]
        public void DailyWorkingIdleTimeValidator_WorkingDaysSplitAtNineHourRests()
        {
            var validator = new DailyWorkingIdleTimeValidator(new ActivityValidationHelperService());

            // Work runs 06:00-11:00, then 10 h of rest, then work from 21:00. That second working
            // day's sixth hour ends Tuesday 03:00.
            var results = validator.Validate(Day(At(0, 6), "W5 R10 W7 R12"), _options, ValidationRule.None);

            Assert.Equal("DailyWorkingRest Invalid 12-01 03:00", Describe(results));
        }

        [Fact]
        public void WeeklySteeringTimeValidator_InvalidWhenTheLimitIsPassed()
        {
            var week = Week(Monday, ElevenHours, ElevenHours, ElevenHours, ElevenHours, ElevenHours, ElevenHours);

            var results = new WeeklySteeringTimeValidator().Validate(week, AtMost(56), ValidationRule.WeeklySteeringTimeMax);

            // Five 11 h days give 55 h, so Saturday's drive from 06:00 reaches 56 h at 07:00.
            Assert.Equal("WeeklySteeringTimeMax Invalid 12-05 07:00", Describe(results));
        }

        [Fact]
        public void Weekly2SteeringTimeValidator_InvalidAfter90Hours()
        {
            var activities = Week(Monday, TenHours, TenHours, TenHours, TenHours, TenHours);
            activities.AddRange(Week(Monday.AddDays(7), TenHours, TenHours, TenHours, TenHours, TenHours));

            var results = new Weekly2SteeringTimeValidator().Validate(activities, _options, ValidationRule.Weekly2SteeringTimeMax);

            // Default options give the same 12-11 06:00 as the rule service test with its explicit
            // limit.
            Assert.Equal("Weekly2SteeringTimeMax Invalid 12-11 06:00", Describe(results));
        }

        [Fact]
        public void WeeklyWorkingTimeValidator_InvalidWhenTheLimitIsPassed()
        {
            var week = Week(Monday, TwelveHours, TwelveHours, TwelveHours, TwelveHours, TwelveHours, TwelveHours);

            var results = new WeeklyWorkingTimeValidator().Validate(week, AtMost(60), ValidationRule.WeeklyWorkingTimeMax);

            // Five 12 h days reach 60 h, so Saturday's first work at 06:00 fails.
            Assert.Equal("WeeklyWorkingTimeMax Invalid 12-05 06:00", Describe(results));
        }

        [Fact]
        public void WeeklyAverageWorkTimeWrrValidator_InvalidWhenTheLimitIsPassed()
        {
            var week = Week(Monday, TwelveHours, TwelveHours, TwelveHours, TwelveHours, TwelveHours, TwelveHours);

            var results = new WeeklyAverageWorkTimeWrrValidator().Validate(week, AtMost(49), ValidationRule.Weekly26SteeringTimeMax);

            // Four 12 h days give 48 h, so the 49th hour ends on Friday at 07:00.
            Assert.Equal("Weekly26SteeringTimeMax Invalid 12-04 07:00", Describe(results));
        }
    }
}
