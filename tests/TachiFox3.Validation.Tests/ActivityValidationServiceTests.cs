/*
 * Runs the activity validation service end to end on whole weeks built from text plans, and checks
 * which rules it reports and with which dates. The constructor hands one helper instance to both
 * the rule service and the activity service.
 */
using System.Collections.Generic;
using System.Linq;
using TachiFox3.Common.Light.Models.Validation;
using TachiFox3.Validation.Services;
using Xunit;
using static TachiFox3.Validation.Tests.Activities;

namespace TachiFox3.Validation.Tests
{
    public class ActivityValidationServiceTests
    {
        private readonly IActivityValidationService _service;

        public ActivityValidationServiceTests()
        {
            var helper = new ActivityValidationHelperService();
            _service = new ActivityValidationService(new ValidationRuleValidatorService(helper), helper);
        }

        [Fact]
        public void ValidateWeeklyActivities_ReferenceWeek_EveryRuleValid()
        {
            var results = _service.ValidateWeeklyActivities(Week(Monday), Week(Monday.AddDays(7)), null);

            // A reference week of 8 h driving days with a rest weekend passes all ten reported
            // rules, in this order.
            Assert.Equal("WeeklySteeringTimeMax Valid; WeeklyWorkingTimeMax Valid; DailySteeringTimeMax Valid; "
                + "DailySteeringTimeTwiceMax Valid; DailySteeringIdleTimeMin Valid; DailyWorkingIdleTimeMin Valid; "
                + "DailyWorkingSplitIdleTimeMin Valid; ShortDailyIdlePeriodMin Valid; DailyIdlePeriodMin Valid; "
                + "Weekly26SteeringTimeMax Valid", Describe(results));
        }

        [Fact]
        public void ValidateWeeklyActivities_MondayWith11HoursOfDriving_DailySteeringTimeMaxInvalidAtTheTenthHour()
        {
            var week = Week(Monday, ElevenHours);

            var results = _service.ValidateWeeklyActivities(week, Week(Monday.AddDays(7)), null);

            var invalid = Assert.Single(results, x => x.State == ValidationResultState.Invalid);
            Assert.Equal(ValidationRule.DailySteeringTimeMax, invalid.Rule);
            // Monday drives 06:00-10:00, 10:45-14:45 and 15:30-18:30. The tenth hour ends at
            // 17:30, which is both the result's date and its Remark.
            Assert.Equal(At(0, 17, 30), invalid.Date);
            Assert.Equal("17:30", invalid.Remark);
        }

        [Fact]
        public void ValidateWeeklyActivities_NoFollowingDaysYet_WeekValidated()
        {
            // An empty list of following days still lets the week be validated.
            var results = _service.ValidateWeeklyActivities(Week(Monday, ElevenHours), new List<IValidatableActivity>(), null);

            Assert.Equal("DailySteeringTimeMax Invalid 11-30 17:30", Describe(results.Where(x => x.State == ValidationResultState.Invalid)));
        }

        [Theory]
        [InlineData("R4 D4 R0:45 D4 W1:15 R10", "ShortDailyIdlePeriodMin Invalid 12-06 00:00")]
        [InlineData("R6 D4 R0:45 D4 W1:15 R8", "ShortDailyIdlePeriodMin Valid")]
        public void ValidateWeeklyActivities_SundayShift_RestCountedIntoTheFollowingMonday(string followingMonday, string expected)
        {
            // Sunday's work ends at 20:00, so its rest runs into the following Monday. That gives
            // 8 h if Monday starts driving at 04:00, and 10 h if it starts at 06:00.
            var week = Week(Monday, WorkDay, WorkDay, WorkDay, WorkDay, WorkDay, "R24", "R14 D4 W2 R4");

            var results = _service.ValidateWeeklyActivities(week, Week(Monday.AddDays(7), followingMonday), null);

            Assert.Equal(expected, Describe(results.Where(x => x.Rule == ValidationRule.ShortDailyIdlePeriodMin)));
        }

        [Fact]
        public void ValidateArv26Activities_ViolationInSecondWeek_ReportedInSecondWeek()
        {
            var activities = Week(Monday);
            activities.AddRange(Week(Monday.AddDays(7), WorkDay, "R6 D6 R1 D4 R7"));

            var results = _service.ValidateArv26Activities(activities, null);

            // Each week gives its own three results. The second week's Tuesday drives 06:00-12:00
            // without a break and fails at 10:30, after 4.5 h.
            Assert.Equal("WeeklyWorkingTimeMax Valid; DailySteeringIdleTimeMin Valid; DailySteeringTimeTwiceMax Valid; "
                + "WeeklyWorkingTimeMax Valid; DailySteeringIdleTimeMin Invalid 12-08 10:30; DailySteeringTimeTwiceMax Valid",
                Describe(results));
        }
    }
}
