using System.Collections.Generic;
using TachiFox3.Common.Light.Models;
using TachiFox3.Common.Light.Models.Validation;
using TachiFox3.Validation.ActivityValidation.Options;
using TachiFox3.Validation.ActivityValidation.Validators.Basic;

namespace TachiFox3.Validation.ActivityValidation.Validators.Extended
{
    /// <summary>
    /// Napi vezetési idő 9 óra.
    /// </summary>
    public partial class DailySteeringTimeValidator : BaseValidator<DailySteeringTimeValidator>
    {
        /// <summary>
        /// Validátort itt példányosítjuk és itt adjuk át a hívó kódnak.
        /// </summary>
        public DailySteeringTimeValidator()
        {
        }

        /// <summary>
        /// Napi vezetési idő vizsgálata legfeljebb 9 óra
        /// </summary>
        /// <param name="activities">Tevékenységek listája, a listára szűrve.</param>
        /// <param name="options">Validációs szabály opciói</param>
        /// <returns>Validációs eredmények</returns>
        public override IList<IValidationResult> Validate(IList<IValidatableActivity> activities, IValidationOption options, ValidationRule rule)
        {
            // The clone leaves the caller's options unchanged. Only the limit
            // (MaxDailySteeringTimeNormal) and the less-or-equal comparison differ. Steering
            // activities are checked by BasicValidator, and the rule is passed through unchanged.
            var customOptions = options.Clone();
            customOptions.LimitingTimeSpan = options.MaxDailySteeringTimeNormal;
            customOptions.Comparison = ValidationOptionComparison.LessThanOrEqualTo;

            return new BasicValidator(ActivityType.Steering).Validate(activities, customOptions, rule);
        }
    }
}
