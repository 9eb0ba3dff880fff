using System.Collections.Generic;
using System.Linq;
using TachiFox3.Common.Light.Models;
using TachiFox3.Common.Light.Models.Validation;
using TachiFox3.Validation.ActivityValidation.Options;
using TachiFox3.Validation.ActivityValidation.Validators.Basic;

namespace TachiFox3.Validation.ActivityValidation.Validators.Extended
{
    /// <summary>
    /// Napi vezetési idő 10 óra.
    /// </summary>
    public class DailySteeringTimeBigger10Validator : BaseValidator<DailySteeringTimeBigger10Validator>
    {
        /// <summary>
        /// Validátort itt példányosítjuk és itt adjuk át a hívó kódnak.
        /// <param name="options">Validációs szabály opciói</param>
        /// </summary>
        public DailySteeringTimeBigger10Validator()
        {
        }

        /// <summary>
        /// Napi vezetési idő vizsgálata legfeljebb 2x10 órát vehet igénybe
        /// </summary>
        /// <param name="list">Tevékenységek listája, a listára szűrve.</param>
        /// <param name="options">Validációs szabály opciói</param>
        /// <returns>Validációs eredmények</returns>
        public override IList<IValidationResult> Validate(IList<IValidatableActivity> activities, IValidationOption options, ValidationRule rule)
        {
            var results = new List<IValidationResult>();

            //Felülírjuk az opcióként átadott értéket mivel ilyenkor nem a napi 9 óra, hanem a legfeljebb 10 óra a cél
            var customOptions = options.Clone();
            // The clone leaves the caller's options unchanged. Each day is checked against
            // MaxDailySteeringTimeLong with a less-or-equal comparison.
            customOptions.LimitingTimeSpan = options.MaxDailySteeringTimeLong;
            customOptions.Comparison = ValidationOptionComparison.LessThanOrEqualTo;

            //Legfeljebb 2x10 órás periódusok vizsgálata
            var steeringValidator = new BasicValidator(ActivityType.Steering);
            var steeringDetails = new List<IValidationResult>();
            // Days are grouped by the UTC start date, so an activity crossing midnight counts
            // fully toward the day it starts.
            foreach (var day in activities.GroupBy(x => x.StartDateUTC.Date))
            {
                steeringDetails.AddRange(steeringValidator.Validate(day.ToList(), customOptions, ValidationRule.DailySteeringTime));
            }

            // Up to MaxWeeklySteeringTimesLong Invalid days are tolerated. The first one beyond
            // that allowance, at that zero-based index, is the only result. For example, an
            // allowance of 2 with three Invalid days reports the third. Within the allowance the
            // list is empty.
            if (steeringDetails.Count(x => x.State == ValidationResultState.Invalid) > options.MaxWeeklySteeringTimesLong)
            {
                results.Add(steeringDetails.Where(x => x.State == ValidationResultState.Invalid).ElementAt(options.MaxWeeklySteeringTimesLong));
            }

            return results;
        }
    }
}
