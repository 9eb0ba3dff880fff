namespace TachiFox3.Validation.Services
{
    using Common.Light.Extensions;
    using Common.Light.Models;
    using Common.Light.Models.Validation;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using TachiFox3.Validation.ActivityValidation.Options;
    using TachiFox3.Validation.ActivityValidation.Periods;
    using TachiFox3.Validation.ActivityValidation.Validators.Basic;
    using TachiFox3.Validation.ActivityValidation.Validators.Extended;

    /// <summary>
    /// Checks activity lists against driving, working and rest-time limits. Each public method
    /// returns the results for one rule. Where a method adds a fallback, it makes sure callers
    /// always get at least one entry.
    /// </summary>
    public class ValidationRuleValidatorService : IValidationRuleValidatorService
    {
        /// <summary>
        /// Helper used to split activities into calendar days, weeks and 24-hour periods, filter
        /// work activities, rebuild a period and detect Sunday work.
        /// </summary>
        private readonly IActivityValidationHelperService _activityValidationHelperService;

        public ValidationRuleValidatorService(IActivityValidationHelperService activityValidationHelperService)
        {
            _activityValidationHelperService = activityValidationHelperService;
        }

        /// <summary>
        /// Counts how many calendar days exceed the normal daily steering limit. The rule only
        /// fails once that count goes past the allowance in MaxWeeklySteeringTimesLong.
        /// </summary>
        public IList<IValidationResult> ValidateDailySteeringTimeTwiceMax(IList<IValidatableActivity> activities, IValidationOption options)
        {
            List<IValidationResult> result = new List<IValidationResult>();

            if (activities != null && activities.Any())
            {
                BasicValidator validator = new BasicValidator(ActivityType.Steering);
                // The limit, and a comparison in which less than or equal passes, are written to
                // the clone that Clone returns. The later reads of
                // options.MaxWeeklySteeringTimesLong therefore go through the original object.
                IValidationOption limit = options.Clone();
                limit.LimitingTimeSpan = options.MaxDailySteeringTimeNormal;
                limit.Comparison = ValidationOptionComparison.LessThanOrEqualTo;

                // Each calendar day is validated on its own. This gives one group of results per
                // day, so the count below is a count of offending days.
                IList<IPeriod> days = _activityValidationHelperService.GetCalendarDays(activities);

                List<IValidationResult> singleResults = new List<IValidationResult>();

                foreach (IPeriod day in days)
                {
                    singleResults.AddRange(validator.Validate(day.Activities, limit, ValidationRule.DailySteeringTimeTwiceMax));
                }

                // Only results in the Invalid state are counted here, not Error. When the count is
                // at or below the allowance, one Valid result stands for the whole list.
                if (singleResults.Count(x => x.State == ValidationResultState.Invalid) > options.MaxWeeklySteeringTimesLong)
                {
                    // ElementAt uses a zero-based index, so this returns the first invalid day
                    // beyond the allowance. For example, with an allowance of 2 and invalid
                    // results on days 1, 3 and 5, the count 3 is greater than 2, and index 2
                    // returns the day 5 result.
                    result.Add(singleResults.Where(x => x.State == ValidationResultState.Invalid).ElementAt(options.MaxWeeklySteeringTimesLong));
                }
                else
                {
                    result.Add(new ValidationResult
                    {
                        State = ValidationResultState.Valid,
                        Rule = ValidationRule.DailySteeringTimeTwiceMax,
                    });
                }
            }

            // Reached only for null or empty activities, because the branch above always adds
            // exactly one result.
            if (!result.Any())
            {
                result.Add(new ValidationResult
                {
                    State = ValidationResultState.Valid,
                    Rule = ValidationRule.DailySteeringTimeTwiceMax,
                });
            }

            return result;
        }

        /// <summary>
        /// Validates steering time per calendar day against options as given and returns every
        /// Error-state day. If no day is in error, it returns a single Valid result.
        /// </summary>
        public IList<IValidationResult> ValidateDailySteeringTimeMax(IList<IValidatableActivity> activities, IValidationOption options)
        {
            List<IValidationResult> result = new List<IValidationResult>();

            if (activities != null && activities.Any())
            {
                BasicValidator validator = new BasicValidator(ActivityType.Steering);
                if (options != null)
                {
                    // Comparison is set on the caller's options object itself, so the change is
                    // still there after this method returns.
                    options.Comparison = ValidationOptionComparison.LessThanOrEqualTo;
                }

                IList<IPeriod> days = _activityValidationHelperService.GetCalendarDays(activities);

                List<IValidationResult> singleResults = new List<IValidationResult>();

                foreach (IPeriod day in days)
                {
                    singleResults.AddRange(validator.Validate(day.Activities, options, ValidationRule.DailySteeringTimeMax));
                }

                // Results in any state other than Error are dropped. A day whose state is Invalid
                // therefore does not appear in the output.
                result.AddRange(singleResults.Where(x => x.State == ValidationResultState.Error));

                if (!result.Any())
                {
                    result.Add(new ValidationResult
                    {
                        State = ValidationResultState.Valid,
                        Rule = ValidationRule.DailySteeringTimeMax,
                    });
                }
            }

            if (!result.Any())
            {
                result.Add(new ValidationResult
                {
                    State = ValidationResultState.Valid,
                    Rule = ValidationRule.DailySteeringTimeMax,
                });
            }

            return result;
        }

        /// <summary>
        /// Validates the whole list as one span against the options. It passes on every result the
        /// validator produces, whatever its state.
        /// </summary>
        public IList<IValidationResult> ValidateWeeklySteeringTimeMax(IList<IValidatableActivity> activities, IValidationOption options)
        {
            List<IValidationResult> result = new List<IValidationResult>();

            if (activities != null && activities.Any())
            {
                BasicValidator validator = new BasicValidator(ActivityType.Steering);
                if (options != null)
                {
                    options.Comparison = ValidationOptionComparison.LessThanOrEqualTo;
                }

                // Unlike the daily checks, nothing is split into days here. The validator sees all
                // activities at once.
                result.AddRange(validator.Validate(activities, options, ValidationRule.WeeklySteeringTimeMax));
            }

            if (!result.Any())
            {
                result.Add(new ValidationResult
                {
                    State = ValidationResultState.Valid,
                    Rule = ValidationRule.WeeklySteeringTimeMax,
                });
            }

            return result;
        }

        /// <summary>
        /// Same single-span steering check as the weekly method, but recorded under the
        /// Weekly2SteeringTimeMax rule.
        /// </summary>
        public IList<IValidationResult> Validate2WeeklySteeringTimeMax(IList<IValidatableActivity> activities, IValidationOption options)
        {
            List<IValidationResult> result = new List<IValidationResult>();

            if (activities != null && activities.Any())
            {
                BasicValidator validator = new BasicValidator(ActivityType.Steering);
                if (options != null)
                {
                    options.Comparison = ValidationOptionComparison.LessThanOrEqualTo;
                }

                result.AddRange(validator.Validate(activities, options, ValidationRule.Weekly2SteeringTimeMax));
            }

            // There is no Valid fallback here. Null or empty input, or a validator that returns
            // nothing, gives an empty list.
            return result;
        }

        /// <summary>
        /// Computes a running average of work time per calendar week, starting from the first week.
        /// It adds one Error for each week whose average so far exceeds MaxWeekly26SteeringTime.
        /// </summary>
        public IList<IValidationResult> Validate26WeeklyAverageWorkingTimeMax(IList<IValidatableActivity> activities, IValidationOption options)
        {
            List<IValidationResult> result = new List<IValidationResult>();

            if (activities != null && activities.Any())
            {
                BasicValidator validator = new BasicValidator();

                List<IList<IValidatableActivity>> schedule = new List<IList<IValidatableActivity>>();
                TimeSpan duration = default(TimeSpan);
                int steeringWeeks = 1;

                // The span comes from the first element's start and the last element's end, so the
                // list is taken as ordered. Windows start at the first start date's midnight and
                // step by seven days while the window start is before the last end. Example: first
                // start at day 0 06:00 and last end at day 10 give windows at day 0 and day 7, and
                // the loop stops at day 14.
                for (DateTime weekStart = activities.First().StartDateUTC.Date; weekStart < activities.Last().EndDateUTC; weekStart = weekStart.AddDays(7))
                {
                    schedule.Add(_activityValidationHelperService.GetCalendarWeek(activities, weekStart, weekStart.AddDays(7)).Activities);
                }

                foreach (var week in schedule)
                {
                    // Only the activities the helper classes as work for these options count
                    // toward the weekly duration.
                    IList<IValidatableActivity> weeklyActivities = _activityValidationHelperService.GetWorkActivities(week, options);
                    duration = duration.Add(validator.GetActivityDuration(weeklyActivities));
                    // The post-increment divides by the number of weeks seen so far, including
                    // this one. Example: weeks of 50h then 40h give averages of 50h (50/1) and
                    // then 45h (90/2).
                    TimeSpan averageDuration = new TimeSpan(duration.Ticks / steeringWeeks++);
                    if (averageDuration > options.MaxWeekly26SteeringTime)
                    {
                        ValidationResult error = new ValidationResult();
                        error.Rule = ValidationRule.Weekly26SteeringTimeMax;
                        error.State = ValidationResultState.Error;
                        // The error carries the start of the week's first activity. A week with no
                        // activities gives the default DateTime.
                        error.Date = week.Select(x => x.StartDateUTC).FirstOrDefault();
                        result.Add(error);
                    }
                }

                // A single Valid entry is added only when no week failed. Null or empty input
                // returns an empty list.
                if (result.Count == 0)
                {
                    result.Add(new ValidationResult { Rule = ValidationRule.Weekly26SteeringTimeMax, State = ValidationResultState.Valid });
                }
            }

            return result;
        }

        /// <summary>
        /// Filters the list down to work activities and then validates their total, with any
        /// activity type counted, under a comparison in which less than or equal passes.
        /// </summary>
        public IList<IValidationResult> ValidateWeeklyWorkingTimeMax(IList<IValidatableActivity> activities, IValidationOption options)
        {
            List<IValidationResult> result = new List<IValidationResult>();

            if (activities != null && activities.Any())
            {
                BasicValidator validator = new BasicValidator();
                if (options != null)
                {
                    options.Comparison = ValidationOptionComparison.LessThanOrEqualTo;
                }

                // Filtering happens before validation, so non-work activities never add to the
                // total.
                IList<IValidatableActivity> workActivities = _activityValidationHelperService.GetWorkActivities(activities, options);
                result.AddRange(validator.Validate(workActivities, options, ValidationRule.WeeklyWorkingTimeMax));
            }

            if (!result.Any())
            {
                result.Add(new ValidationResult
                {
                    State = ValidationResultState.Valid,
                    Rule = ValidationRule.WeeklyWorkingTimeMax,
                });
            }

            return result;
        }

        /// <summary>
        /// Hands the whole list to DailySteeringIdleTimeValidator, which does its own splitting
        /// through the shared helper. A Valid entry is added when it reports nothing.
        /// </summary>
        public IList<IValidationResult> ValidateDailySteeringTimeBreakMin(IList<IValidatableActivity> activities, IValidationOption options)
        {
            List<IValidationResult> result = new List<IValidationResult>();

            if (activities != null && activities.Any())
            {
                // The helper is passed in so that this validator uses the same period logic as the
                // rest of this class.
                DailySteeringIdleTimeValidator validator = new DailySteeringIdleTimeValidator(_activityValidationHelperService);
                result.AddRange(validator.Validate(activities, options, ValidationRule.DailySteeringIdleTimeMin));

                if (!result.Any())
                {
                    result.Add(new ValidationResult
                    {
                        Rule = ValidationRule.DailySteeringIdleTimeMin,
                        State = ValidationResultState.Valid
                    });
                }
            }

            if (!result.Any())
            {
                result.Add(new ValidationResult { State = ValidationResultState.Valid, Rule = ValidationRule.DailySteeringIdleTimeMin });
            }

            return result;
        }

        /// <summary>
        /// Validates idle time for work on each calendar day. The output always contains at least
        /// one entry for both the DailyWorkingIdleTimeMin rule and the DailyWorkingSplitIdleTimeMin
        /// rule.
        /// </summary>
        public IList<IValidationResult> ValidateDailyWorkingTimeBreakMin(IList<IValidatableActivity> activities, IValidationOption options)
        {
            List<IValidationResult> result = new List<IValidationResult>();
            DailyWorkingIdleTimeValidator validator = new DailyWorkingIdleTimeValidator(_activityValidationHelperService);

            // The list goes to the helper without a null or empty check, unlike the other methods.
            IList<IPeriod> periods = _activityValidationHelperService.GetCalendarDays(activities);

            foreach (IPeriod period in periods)
            {
                result.AddRange(validator.Validate(period.Activities, options, ValidationRule.DailyWorkingIdleTimeMin));
            }

            // A Valid entry is added for a rule only when the validator produced no result of any
            // state under that rule. An existing Error is therefore never paired with a Valid for
            // the same rule.
            if (result.All(x => x.Rule != ValidationRule.DailyWorkingIdleTimeMin))
            {
                result.Add(new ValidationResult { State = ValidationResultState.Valid, Rule = ValidationRule.DailyWorkingIdleTimeMin });
            }

            // This check is separate from the one above because the day validator can report under
            // either rule on its own.
            if (result.All(x => x.Rule != ValidationRule.DailyWorkingSplitIdleTimeMin))
            {
                result.Add(new ValidationResult { State = ValidationResultState.Valid, Rule = ValidationRule.DailyWorkingSplitIdleTimeMin });
            }

            return result;
        }

        /// <summary>
        /// Checks that each 24-hour period has at least the short minimum rest as one single
        /// resting block. Sunday periods can be extended with activities from the following day.
        /// </summary>
        public IList<IValidationResult> ValidateDailyIdleTimeMin(IList<IValidatableActivity> activities, IList<IValidatableActivity> additionalActivities, IValidationOption options)
        {
            List<IValidationResult> result = new List<IValidationResult>();

            if (activities != null && activities.Any())
            {
                BasicValidator validator = new BasicValidator(ActivityType.Resting);
                // The Single operation together with the greater-than-or-equal comparison sets up
                // the test against MinDailyIdleTimeShort. These settings go on the clone, not on
                // the caller's options.
                IValidationOption limit = options.Clone();
                limit.LimitingTimeSpan = options.MinDailyIdleTimeShort;
                limit.Operation = ValidationOptionOperation.Single;
                limit.Comparison = ValidationOptionComparison.GreaterThanOrEqualTo;

                List<IValidationResult> singleResults = new List<IValidationResult>();

                // Periods come from the helper's 24-hour split of the main list.
                // additionalActivities is used only in the Sunday case.
                IList<IPeriod> days = this._activityValidationHelperService.Get24HourPeriods(activities, false);

                foreach (IPeriod day in days)
                {
                    // This branch applies when the period's first activity starts on a Sunday and
                    // WorkedOnSunday returns true. That call is given the period's activities and
                    // the date of the first activity in the last period.
                    if (day.Activities.FirstOrDefault().StartDateUTC.DayOfWeek == DayOfWeek.Sunday && this._activityValidationHelperService.WorkedOnSunday(day.Activities, days.LastOrDefault().Activities.FirstOrDefault().StartDateUTC.Date))
                    {
                        // Selects the extra activities that start on the calendar day after the
                        // period's start date.
                        List<IValidatableActivity> nextDayActivities = additionalActivities
                            .Where(x => x.StartDateUTC.Date == day.StartDateUTC.AddDays(1).Date).ToList();

                        foreach (IValidatableActivity nextDayActivity in nextDayActivities)
                        {
                            // These are appended to the period's own Activities list, so the
                            // period object is changed in place.
                            day.Activities.Add(nextDayActivity);
                        }

                        // The 24-hour period is rebuilt from the extended list. The rest check
                        // then runs on the rebuilt period instead of the original day.
                        IPeriod one = this._activityValidationHelperService.Get24HourPeriod(day.Activities, false);
                        singleResults.AddRange(validator.Validate(one.Activities.ToList(), limit, ValidationRule.ShortDailyIdlePeriodMin));
                        continue;
                    }

                    singleResults.AddRange(validator.Validate(day.Activities.ToList(), limit, ValidationRule.ShortDailyIdlePeriodMin));
                }

                if (singleResults.All(x => x.State == ValidationResultState.Valid))
                {
                    singleResults.Clear();
                    singleResults.Add(new ValidationResult
                    {
                        Rule = ValidationRule.ShortDailyIdlePeriodMin,
                        State = ValidationResultState.Valid
                    });
                }
                else
                {
                    // Only Error-state results are copied to the output. Results in other states
                    // are discarded.
                    result.AddRange(singleResults.Where(x => x.State == ValidationResultState.Error));
                }
            }

            // Reached for null or empty input and whenever no Error was collected. In both cases
            // the caller receives one Valid entry.
            if (!result.Any())
            {
                result.Add(new ValidationResult { State = ValidationResultState.Valid, Rule = ValidationRule.ShortDailyIdlePeriodMin });
            }

            return result;
        }

        /// <summary>
        /// Uses the same Sunday-extended 24-hour periods as the short rest check, but tests against
        /// MinDailyIdleTimeNormal. It fails only once the number of periods in error goes past
        /// MaxWeeklyIdleTimesShort.
        /// </summary>
        public IList<IValidationResult> ValidateDailyIdleTime3TimesMin(IList<IValidatableActivity> activities, IList<IValidatableActivity> additionalActivities, IValidationOption options)
        {
            List<IValidationResult> result = new List<IValidationResult>();

            if (activities != null && activities.Any())
            {
                BasicValidator validator = new BasicValidator(ActivityType.Resting);
                IValidationOption limit = options.Clone();
                // The normal minimum is applied as a single block per period, so each period that
                // is short of it counts once toward the allowance.
                limit.LimitingTimeSpan = options.MinDailyIdleTimeNormal;
                limit.Operation = ValidationOptionOperation.Single;
                limit.Comparison = ValidationOptionComparison.GreaterThanOrEqualTo;

                IList<IPeriod> days = this._activityValidationHelperService.Get24HourPeriods(activities, false);

                List<IValidationResult> singleResults = new List<IValidationResult>();

                foreach (IPeriod day in days)
                {
                    if (day.Activities.FirstOrDefault().StartDateUTC.DayOfWeek == DayOfWeek.Sunday && this._activityValidationHelperService.WorkedOnSunday(day.Activities, days.LastOrDefault().Activities.FirstOrDefault().StartDateUTC.Date))
                    {
                        List<IValidatableActivity> nextDayActivities = additionalActivities
                            .Where(x => x.StartDateUTC.Date == day.StartDateUTC.AddDays(1).Date).ToList();

                        foreach (IValidatableActivity nextDayActivity in nextDayActivities)
                        {
                            day.Activities.Add(nextDayActivity);
                        }

                        IPeriod one = this._activityValidationHelperService.Get24HourPeriod(day.Activities, false);
                        singleResults.AddRange(validator.Validate(one.Activities, limit, ValidationRule.DailyIdlePeriodMin));
                    }
                    else
                    {
                        singleResults.AddRange(validator.Validate(day.Activities, limit, ValidationRule.DailyIdlePeriodMin));
                    }
                }

                // Only Error-state results are counted, and the first one beyond the allowance is
                // returned.
                if (singleResults.Count(x => x.State == ValidationResultState.Error) > options.MaxWeeklyIdleTimesShort)
                {
                    // The index is zero-based. Example: with an allowance of 3 and four errors, 4
                    // is greater than 3, and index 3 returns the fourth error.
                    result.Add(singleResults.Where(x => x.State == ValidationResultState.Error).ElementAt(options.MaxWeeklyIdleTimesShort));
                }
            }

            // Covers null or empty input and error counts within the allowance, in each case with
            // a single Valid result.
            if (!result.Any())
            {
                result.Add(new ValidationResult
                {
                    State = ValidationResultState.Valid,
                    Rule = ValidationRule.DailyIdlePeriodMin,
                });
            }

            return result;
        }
    }
}
