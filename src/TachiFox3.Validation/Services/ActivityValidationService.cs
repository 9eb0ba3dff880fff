/*
 * Runs a fixed set of driving and working time rules over driver activities and gathers every
 * rule's results into one list. The weekly entry point builds one period from the main activities
 * and one from the additional activities through the helper service. It then runs nine rule tasks
 * in a fixed order. The ARV26 entry point walks seven-day windows across the activities and runs
 * three rules per window. Each task clones the options, sets LimitingTimeSpan when its rule takes
 * a single limit, and hands the period's activities to the rule validator service.
 */
using System.Collections.Generic;
using System.Linq;
using TachiFox3.Common.Light.Models.Validation;
using TachiFox3.Validation.ActivityValidation.Options;
using TachiFox3.Validation.ActivityValidation.Periods;

namespace TachiFox3.Validation.Services
{
    public class ActivityValidationService : IActivityValidationService
    {
        /// <summary>
        /// Holds the individual rule checks that every task method delegates to.
        /// </summary>
        private readonly IValidationRuleValidatorService _validationRuleValidatorService;
        /// <summary>
        /// Builds periods from activity lists for both entry points.
        /// </summary>
        private readonly IActivityValidationHelperService _activityValidationHelperService;

        public ActivityValidationService(IValidationRuleValidatorService validationRuleValidatorService, IActivityValidationHelperService activityValidationHelperService)
        {
            _validationRuleValidatorService = validationRuleValidatorService;
            _activityValidationHelperService = activityValidationHelperService;
        }

        /// <summary>
        /// Null options are replaced with DefaultValidationOptions here, so the task methods, which
        /// call options.Clone() directly, always receive an object on this path.
        /// </summary>
        public IList<IValidationResult> ValidateWeeklyActivities(IList<IValidatableActivity> activities, IList<IValidatableActivity> additionalActivities, IValidationOption options)
        {
            if (options == null)
            {
                options = new DefaultValidationOptions();
            }
            return ValidateWeeklyActivitiesSerial(activities, additionalActivities, options);
        }

        public IList<IValidationResult> ValidateArv26Activities(IList<IValidatableActivity> activities, IValidationOption options)
        {
            if (options == null)
            {
                options = new DefaultValidationOptions();
            }
            var validationResults = new List<IValidationResult>();
            // An empty list returns no results before First() and Last() are reached, since both
            // would throw on an empty sequence.
            if (!activities.Any()) return validationResults;
            // The first window starts at midnight of the first activity's start date, and windows
            // advance in steps of seven days while the start is before the last activity's end.
            // For example, if the first start is day 0 at 10:30 and the last end is day 16 at
            // 08:00, windows start at days 0, 7 and 14. The bounds come from the list's first and
            // last elements, not from a min/max scan.
            for (var weekStart = activities.First().StartDateUTC.Date; weekStart < activities.Last().EndDateUTC; weekStart = weekStart.AddDays(7))
            {
                // Requests the period from weekStart up to seven days later, so consecutive
                // windows share a boundary instant.
                var period = _activityValidationHelperService.GetCalendarWeek(activities, weekStart, weekStart.AddDays(7));
                // Only three rules run on this path, and results are appended window by window, so
                // the output is ordered by week and then by rule.
                validationResults.AddRange(ValidateWeeklyWorkingTimeMaxTask(period, options));
                validationResults.AddRange(ValidateDailySteeringTimeBreakMinTask(period, options));
                validationResults.AddRange(ValidateDailySteeringTimeTwiceMaxTask(period, options));
            }
            return validationResults;
        }

        private IList<IValidationResult> ValidateWeeklyActivitiesSerial(IList<IValidatableActivity> activities, IList<IValidatableActivity> additionalActivities, IValidationOption options)
        {
            var validationResults = new List<IValidationResult>();
            // Both periods are requested without explicit bounds, unlike the ARV26 path.
            var period = _activityValidationHelperService.GetCalendarWeek(activities, null, null);
            var additionalPeriod = _activityValidationHelperService.GetCalendarWeek(additionalActivities, null, null);

            // The output order follows this call order, with each rule's results appended as one
            // block.
            validationResults.AddRange(ValidateWeeklySteeringTimeMaxTask(period, options));
            validationResults.AddRange(ValidateWeeklyWorkingTimeMaxTask(period, options));
            validationResults.AddRange(ValidateDailySteeringTimeMaxTask(period, options));
            validationResults.AddRange(ValidateDailySteeringTimeTwiceMaxTask(period, options));
            validationResults.AddRange(ValidateDailySteeringTimeBreakMinTask(period, options));
            validationResults.AddRange(ValidateDailyWorkingTimeBreakMinTask(period, options));
            // The two idle-time rules are the only ones that also receive the additional period's
            // activities.
            validationResults.AddRange(ValidateDailyIdleTimeMinTask(period, additionalPeriod, options));
            validationResults.AddRange(ValidateDailyIdleTime3TimesMinTask(period, additionalPeriod, options));
            validationResults.AddRange(Validate26WeeklyAverageWorkingTimeMaxTask(period, options));
            return validationResults;
        }

        public IList<IValidationResult> ValidateWeeklySteeringTimeMaxTask(IPeriod period, IValidationOption options)
        {
            // The rule's limit travels in LimitingTimeSpan of the cloned options; here it is the
            // weekly steering maximum.
            var localOptions = options.Clone();
            localOptions.LimitingTimeSpan = options.MaxWeeklySteeringTime;
            // A null period leads to null activities being passed on, and the validator decides
            // how to handle them.
            IList<IValidatableActivity> activities = null;
            if (period != null)
            {
                activities = period.Activities;
            }
            return _validationRuleValidatorService.ValidateWeeklySteeringTimeMax(activities, localOptions);
        }

        public IList<IValidationResult> ValidateWeeklyWorkingTimeMaxTask(IPeriod period, IValidationOption options)
        {
            var localOptions = options.Clone();
            // The weekly working-time limit is taken from MaxWeeklyWorkingTime.
            localOptions.LimitingTimeSpan = options.MaxWeeklyWorkingTime;
            IList<IValidatableActivity> activities = null;
            if (period != null)
            {
                activities = period.Activities;
            }
            return _validationRuleValidatorService.ValidateWeeklyWorkingTimeMax(activities, localOptions);
        }

        public IList<IValidationResult> ValidateDailySteeringTimeMaxTask(IPeriod period, IValidationOption options)
        {
            var localOptions = options.Clone();
            // The single daily steering check uses the long daily maximum, while the twice-max
            // task below uses the normal one.
            localOptions.LimitingTimeSpan = options.MaxDailySteeringTimeLong;
            IList<IValidatableActivity> activities = null;
            if (period != null)
            {
                activities = period.Activities;
            }
            return _validationRuleValidatorService.ValidateDailySteeringTimeMax(activities, localOptions);
        }

        public IList<IValidationResult> ValidateDailySteeringTimeTwiceMaxTask(IPeriod period, IValidationOption options)
        {
            var localOptions = options.Clone();
            localOptions.LimitingTimeSpan = options.MaxDailySteeringTimeNormal;
            IList<IValidatableActivity> activities = null;
            if (period != null)
            {
                activities = period.Activities;
            }
            return _validationRuleValidatorService.ValidateDailySteeringTimeTwiceMax(activities, localOptions);
        }

        public IList<IValidationResult> ValidateDailySteeringTimeBreakMinTask(IPeriod period, IValidationOption options)
        {
            // No LimitingTimeSpan is set, so the break rule works only from what the cloned
            // options already carry.
            var localOptions = options.Clone();
            IList<IValidatableActivity> activities = null;
            if (period != null)
            {
                activities = period.Activities;
            }
            return _validationRuleValidatorService.ValidateDailySteeringTimeBreakMin(activities, localOptions);
        }

        public IList<IValidationResult> ValidateDailyWorkingTimeBreakMinTask(IPeriod period, IValidationOption options)
        {
            // Like the steering break task, this passes the options without setting a limit.
            var localOptions = options.Clone();
            IList<IValidatableActivity> activities = null;
            if (period != null)
            {
                activities = period.Activities;
            }
            return _validationRuleValidatorService.ValidateDailyWorkingTimeBreakMin(activities, localOptions);
        }

        public IList<IValidationResult> ValidateDailyIdleTimeMinTask(IPeriod period, IPeriod additionalPeriod, IValidationOption options)
        {
            var localOptions = options.Clone();
            IList<IValidatableActivity> activities = null;
            if (period != null)
            {
                activities = period.Activities;
            }
            // Only period is null-checked; additionalPeriod.Activities is read directly, so
            // additionalPeriod must be non-null.
            return _validationRuleValidatorService.ValidateDailyIdleTimeMin(activities, additionalPeriod.Activities, localOptions);
        }

        public IList<IValidationResult> ValidateDailyIdleTime3TimesMinTask(IPeriod period, IPeriod additionalPeriod, IValidationOption options)
        {
            var localOptions = options.Clone();
            IList<IValidatableActivity> activities = null;
            if (period != null)
            {
                activities = period.Activities;
            }
            // Same precondition as above: additionalPeriod must not be null.
            return _validationRuleValidatorService.ValidateDailyIdleTime3TimesMin(activities, additionalPeriod.Activities, localOptions);
        }

        public IList<IValidationResult> Validate26WeeklyAverageWorkingTimeMaxTask(IPeriod period, IValidationOption options)
        {
            var localOptions = options.Clone();
            IList<IValidatableActivity> activities = null;
            if (period != null)
            {
                activities = period.Activities;
            }
            // The 26-week average rule receives only this one period's activities, with no limit
            // set on the options.
            return _validationRuleValidatorService.Validate26WeeklyAverageWorkingTimeMax(activities, localOptions);
        }
    }
}
