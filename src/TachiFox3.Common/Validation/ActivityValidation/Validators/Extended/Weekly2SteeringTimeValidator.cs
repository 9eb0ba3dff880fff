/*
 * Flags the first Driver_1 activity at which the running total of Driver_1 time goes past the
 * fixed two-week limit Max2WeeklySteeringTime, and returns a list holding one result.
 * LimitingTimeSpan and Comparison are not used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TachiFox3.Common.Light.Models;
using TachiFox3.Common.Light.Models.Validation;
using TachiFox3.Validation.ActivityValidation.Options;

namespace TachiFox3.Validation.ActivityValidation.Validators.Extended
{
    public class Weekly2SteeringTimeValidator : BaseValidator<Weekly2SteeringTimeValidator>
    {
        #region ctor

        public Weekly2SteeringTimeValidator()
        {
        }

        #endregion

        #region BaseValidator<>

        public override IList<IValidationResult> Validate(IList<IValidatableActivity> activities,
            IValidationOption options, ValidationRule rule)
        {
            var list = new List<IValidationResult>();

            var result = new ValidationResult();
            // A None rule falls back to ValidationRule.BasicValidator.
            result.Rule = rule != ValidationRule.None
                ? rule
                : ValidationRule.BasicValidator;
            result.State = ValidationResultState.Valid;

            var limit = options.Max2WeeklySteeringTime;

            var activitiesToValidate = activities.Where(x => x.Type == ActivityType.Driver_1);

            var duration = new TimeSpan();
            foreach (var activity in activitiesToValidate)
            {
                duration = duration.Add(activity.Duration);

                // A total equal to the limit is still valid; only time beyond it counts.
                if (duration <= limit)
                    continue;

                if (options.GetExactInfractionTime == true)
                {
                    // Subtracts the overshoot from the activity's end: with the 90 h default, a
                    // total reaching 92 h in an activity ending at 18:00 gives 16:00.
                    result.Date = activity.EndDateUTC - (duration - limit);
                }
                else
                {
                    // Without exact timing, the start of the offending activity is reported.
                    result.Date = activity.StartDateUTC;
                }

                result.State = ValidationResultState.Invalid;
                break;
            }

            list.Add(result);
            return list;
        }

        #endregion
    }
}
