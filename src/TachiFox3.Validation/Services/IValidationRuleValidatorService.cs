using System.Collections.Generic;
using TachiFox3.Common.Light.Models.Validation;
using TachiFox3.Validation.ActivityValidation.Options;

namespace TachiFox3.Validation.Services
{
    /// <summary>
    /// Service containing every single validation rule, which is used by <see cref="IActivityValidationService" />
    /// </summary>
    public interface IValidationRuleValidatorService
    {
        #region Steering time validation
        /// <summary>
        /// Each steering time rule takes the whole activity list plus options and returns a list,
        /// so one call can report none or several results.
        /// </summary>
        IList<IValidationResult> ValidateDailySteeringTimeTwiceMax(IList<IValidatableActivity> activities, IValidationOption options);
        IList<IValidationResult> ValidateDailySteeringTimeMax(IList<IValidatableActivity> activities, IValidationOption options);
        IList<IValidationResult> ValidateWeeklySteeringTimeMax(IList<IValidatableActivity> activities, IValidationOption options);
        IList<IValidationResult> Validate2WeeklySteeringTimeMax(IList<IValidatableActivity> activities, IValidationOption options);

        #endregion
        #region Working time validations
        /// <summary>
        /// Working time rules have the same shape as the steering time rules, with no
        /// additionalActivities list.
        /// </summary>
        IList<IValidationResult> Validate26WeeklyAverageWorkingTimeMax(IList<IValidatableActivity> activities, IValidationOption options);
        IList<IValidationResult> ValidateWeeklyWorkingTimeMax(IList<IValidatableActivity> activities, IValidationOption options);
        #endregion

        /// <summary>
        /// Steering time breaks and working time breaks are separate methods, so a caller needing
        /// both must call both.
        /// </summary>
        IList<IValidationResult> ValidateDailySteeringTimeBreakMin(IList<IValidatableActivity> activities, IValidationOption options);

        /// <summary>
        /// Unlike the idle time rules below, this takes no additionalActivities, so only the main
        /// list is passed in.
        /// </summary>
        IList<IValidationResult> ValidateDailyWorkingTimeBreakMin(IList<IValidatableActivity> activities, IValidationOption options);
        /// <summary>
        /// Validation method for
        /// <see cref="ValidationRule.IdleTimeMin"/>
        /// Given activity list has to contain a complete week with idle days at the end of the week for validation.
        /// </summary>
        /// <param name="activities">A list containing all activities of one week.</param>
        /// <param name="options">Additional necessary options to configure this rule.</param>
        /// <returns>A validation result containing a lot of data.</returns>
        IList<IValidationResult> ValidateDailyIdleTimeMin(IList<IValidatableActivity> activities, IList<IValidatableActivity> additionalActivities, IValidationOption options);
        /// <summary>
        /// Validation method for <see cref="ValidationRule.DailyIdleTime3TimesMin" />.
        /// Validation rule for daily idle times. Uses <see cref="IValidationOption.OrdinaryDrivingPassengersAllowedNumberPerWeek" /> to determine the allowed number of zero rule breaks
        /// </summary>
        /// <param name="activities">List of activities to be validated</param>
        /// <param name="additionalActivities">List of additional activities which are considered as working time</param>
        /// <param name="options">Some parameters needed for the validation</param>
        IList<IValidationResult> ValidateDailyIdleTime3TimesMin(IList<IValidatableActivity> activities, IList<IValidatableActivity> additionalActivities, IValidationOption options);
    }
}
