/*
 * Checks activity durations against options.LimitingTimeSpan, optionally only for chosen activity
 * types, and returns a one-element list holding a single result. With Sum it adds durations in
 * order and flags the first activity where the running total no longer passes Compare. With Single
 * the result is invalid when no activity passes on its own. Any other operation leaves the result
 * valid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TachiFox3.Common.Light.Extensions;
using TachiFox3.Common.Light.Models;
using TachiFox3.Common.Light.Models.Validation;
using TachiFox3.Validation.ActivityValidation.Options;

namespace TachiFox3.Validation.ActivityValidation.Validators.Basic
{
    public class BasicValidator : BaseValidator<BasicValidator>
    {
        private IList<ActivityType> Types = new List<ActivityType>();

        public BasicValidator()
        {
            Types = new List<ActivityType>();
        }

        public BasicValidator(ActivityType type)
        {
            Types.Add(type);
        }

        public BasicValidator(IList<ActivityType> types)
        {
            // Keeps the caller's list by reference, so later changes to that list alter which
            // types are checked.
            this.Types = types;
        }

        public override IList<IValidationResult> Validate(
            IList<IValidatableActivity> activities, 
            IValidationOption options,
            ValidationRule rule)
        {
            var list = new List<IValidationResult>();

            var result = new ValidationResult();
            result.Rule = rule != ValidationRule.None
                ? rule
                : ValidationRule.BasicValidator;
            result.State = ValidationResultState.Valid;

            var limit = options.LimitingTimeSpan;

            var duration = new TimeSpan();

            var enumerable = activities;

            // An empty type list means every activity is checked.
            if (Types.Count > 0)
            {
                enumerable = activities.Where(x => Types.Contains(x.Type))
                    .ToList();
            }

            switch (options.Operation)
            {
                case ValidationOptionOperation.Sum:
                    foreach (var activity in enumerable)
                    {
                        duration = duration.Add(activity.Duration);

                        // The loop ends at the first total that fails Compare, so each call
                        // reports at most one infraction.
                        if (Compare(duration, options.Comparison, limit))
                            continue;

                        result.Date = GetInfractionTime(options.GetExactInfractionTime, activity, duration, limit);
                        result.Remark = result.Date.TimeOfDay.ToHourMinuteString();
                        result.State = ValidationResultState.Invalid;
                        break;
                    }
                    break;

                case ValidationOptionOperation.Single:
                    var any = enumerable.Any(
                        x => Compare(x.Duration, options.Comparison, limit));

                    // The result is invalid when no activity passes, including when filtering
                    // leaves no activities.
                    if (!any)
                    {
                        // Takes the date from the unfiltered list, so it can come from an activity
                        // of a type that is not being checked; an empty list gives DateTime's
                        // default value.
                        result.Date = activities.Select(x => x.StartDateUTC.Date).FirstOrDefault();
                        result.State = ValidationResultState.Invalid;
                    }
                    break;
            }

            list.Add(result);

            return list;
        }

        public TimeSpan GetActivityDuration(
            IList<IValidatableActivity> activities)
        {
            // Sums every activity, whatever its type in Types.
            return new TimeSpan(activities.Sum(x => x.Duration.Ticks));
        }
    }
}
