using System.Collections.Generic;
using TachiFox3.Common.Light.Models.Validation;
using TachiFox3.Validation.ActivityValidation.Options;

namespace TachiFox3.Validation.ActivityValidation.Validators.Extended
{
    /// <summary>
    /// Napi munkaidő 2 - 9 óra
    /// </summary>
    public partial class DailyWorkingTimeBigger2x9Validator : BaseValidator<DailyWorkingTimeBigger2x9Validator>
    {
        /// <summary>
        /// Validátort itt példányosítjuk és itt adjuk át a hívó kódnak.
        /// </summary>
        public DailyWorkingTimeBigger2x9Validator()
        {
        }

        /// <summary>
        /// Napi munkaidő vizsgálata legfeljebb 9 óra
        /// </summary>
        /// <param name="activities">Tevékenységek listája, a listára szűrve.</param>
        /// <param name="options">Validációs szabály opciói</param>
        /// <returns>Validációs eredmények</returns>
        public override IList<IValidationResult> Validate(IList<IValidatableActivity> activities, IValidationOption options, ValidationRule rule)
        {
            // The clone leaves the caller's options unchanged. Working time is checked by
            // WorkingTimeValidator against MaxWorkingDayLong with a less-or-equal comparison, and
            // the rule is passed through unchanged.
            var customOptions = options.Clone();
            customOptions.LimitingTimeSpan = options.MaxWorkingDayLong;
            customOptions.Comparison = ValidationOptionComparison.LessThanOrEqualTo;

            return new WorkingTimeValidator().Validate(activities, customOptions, rule);
        }
    }
}
