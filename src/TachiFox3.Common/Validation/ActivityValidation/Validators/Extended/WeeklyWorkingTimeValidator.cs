/*
 * Totals every activity except Break and None in list order and reports the first point where the
 * total goes past options.LimitingTimeSpan, returning one result in a list. Comparison is ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TachiFox3.Common.Light.Models;
using TachiFox3.Common.Light.Models.Validation;
using TachiFox3.Validation.ActivityValidation.Options;

namespace TachiFox3.Validation.ActivityValidation.Validators.Extended
{
    public class WeeklyWorkingTimeValidator : BaseValidator<WeeklyWorkingTimeValidator>
    {
        public WeeklyWorkingTimeValidator()
        {
        }

        public override IList<IValidationResult> Validate(
            IList<IValidatableActivity> activities,
            IValidationOption options,
            ValidationRule rule)
        {
            var list = new List<IValidationResult>();

            var result = new ValidationResult();
            // There is no fallback: a None rule is stored as None.
            result.Rule = rule;
            result.State = ValidationResultState.Valid;

            var limit = options.LimitingTimeSpan;

            var duration = new TimeSpan();

            // Every type not excluded here counts, so a new activity type would be included
            // without any change to this filter.
            var activitiesToValidate = activities.Where(x =>
                x.Type != ActivityType.Break &&
                x.Type != ActivityType.None);

            foreach (var activity in activitiesToValidate)
            {
                duration += activity.Duration;

                // The test is strictly greater, so reaching the limit exactly is valid.
                if (limit < duration)
                {
                    if (options.GetExactInfractionTime == true)
                    {
                        // This gives the crossing time: with a 60 h limit, a 61.5 h total and an
                        // activity ending at 19:30, the result is 18:00.
                        result.Date = activity.EndDateUTC - (duration - limit);
                    }
                    else
                    {
                        result.Date = activity.StartDateUTC;
                    }

                    result.State = ValidationResultState.Invalid;
                    break;
                }
            }

            list.Add(result);

            return list;
        }
    }
}
