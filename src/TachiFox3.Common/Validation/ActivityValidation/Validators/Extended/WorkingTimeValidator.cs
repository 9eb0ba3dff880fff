/*
 * Computes one working-time total for the whole list and checks it against
 * options.LimitingTimeSpan using options.Comparison. When the check fails, the single result is
 * dated to the day of the first activity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TachiFox3.Common.Light.Extensions;
using TachiFox3.Common.Light.Models;
using TachiFox3.Common.Light.Models.Validation;
using TachiFox3.Validation.ActivityValidation.Options;

namespace TachiFox3.Validation.ActivityValidation.Validators.Extended
{
    public class WorkingTimeValidator : BaseValidator<WorkingTimeValidator>
    {
        public override IList<IValidationResult> Validate(
            IList<IValidatableActivity> activities,
            IValidationOption options,
            ValidationRule rule)
        {
            var list = new List<IValidationResult>();

            var result = new ValidationResult();
            result.Rule = rule;
            result.State = ValidationResultState.Valid;

            if (!Compare(GetActivityDuration(activities, options), options.Comparison, options.LimitingTimeSpan))
            {
                // Reads the first activity, so this branch needs a non-empty list.
                result.Date = activities.FirstOrDefault().StartDateUTC.Date;
                result.State = ValidationResultState.Invalid;
            }

            list.Add(result);

            return list;
        }

        public TimeSpan GetActivityDuration(
            IList<IValidatableActivity> activities,
            IValidationOption options)
        {
            // Working and both driver types count, and so does a Break shorter than MinBreakShort:
            // with the 15 min default, a 10 min break is added and a 15 min one is not.
            var list = activities.Where(x => 
                x.Type == ActivityType.Working ||
                x.Type == ActivityType.Driver_1 ||
                x.Type == ActivityType.Driver_2 ||
                (x.Type == ActivityType.Break && x.Duration < options.MinBreakShort));

            return new TimeSpan(list.Sum(x => x.Duration.Ticks));
        }
    }
}
