using System.Collections.Generic;
using TachiFox3.Common.Light.Models.Validation;
using TachiFox3.Validation.ActivityValidation.Options;

namespace TachiFox3.Validation.Services
{
    /// <summary>
    /// Service containing validation methods.
    /// </summary>
    public interface IActivityValidationService
    {

        /// <summary>
        /// Validates weekly data against <see cref="ValidationRule.BreakThan24HoursMin" /> and <see cref="ValidationRule.SteeringTimeWeeklyMax" />
        /// </summary>
        /// <param name="activities">List of activities to be validated</param>
        /// <param name="additionalActivities">List of additional activities which are considered as working time</param>
        /// <param name="options">Some parameters needed for the validation</param>
        IList<IValidationResult> ValidateWeeklyActivities(IList<IValidatableActivity> activities, IList<IValidatableActivity> additionalActivities, IValidationOption options);

        /// <summary>
        /// Validates an ARV26 calendar year of data against:
        /// <see cref="ValidationRule.WorkingTimeWeeklyMax" />,
        /// <see cref="ValidationRule.SteeringTimeBreakMin" />,
        /// <see cref="ValidationRule.SteeringTimeDailyMax" /> (2 * in 7 days)
        /// </summary>
        /// <param name="activities">List of activities to be validated</param>
        /// <param name="options">Some parameters needed for the validation</param>
        IList<IValidationResult> ValidateArv26Activities(IList<IValidatableActivity> activities, IValidationOption options);
    }
}
