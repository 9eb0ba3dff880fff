using System.Collections.Generic;
using System.Linq;
using TachiFox3.Common.Light.Models;
using TachiFox3.Common.Light.Models.Validation;
using TachiFox3.Validation.ActivityValidation.Options;

namespace TachiFox3.Validation.ActivityValidation.Validators.Extended
{
    /// <summary>
    /// A napi pihenőidő mértékét ellenőrző kiegészítő logika
    /// </summary>
    public class DailyIdleTimeValidator : BaseValidator<DailyIdleTimeValidator>
    {
        /// <summary>
        /// Validátort itt példányosítjuk és itt adjuk át a hívó kódnak.
        /// </summary>
        public DailyIdleTimeValidator()
        {
        }

        /// <summary>
        /// Napi pihenőidő vizsgálata.
        /// Megvizsgálja hogy van-e legalább minimum 11 órás.
        /// (ha van akkor lezárjuk a periodust, mivel nem vesszük figyelembe ezentúl hanem ellenőrizzük magát a megállapított időperiodus hosszát)
        /// Ha nem akkor 9 órás figyelése, ha ez sincs akkor 9 órás + 2 4 órás-os periodus ellenőrzése.
        /// </summary>
        /// <param name="list">Tevékenységek listája, a listára szűrve.</param>
        /// <param name="options">Validációs szabály opciói</param>
        /// <returns>Validációs eredmények</returns>
        public override IList<IValidationResult> Validate(IList<IValidatableActivity> activities, IValidationOption options,
            ValidationRule rule)
        {
            List<IValidationResult> results = new List<IValidationResult>();
            var r = new ValidationResult();

            // Undefined is replaced by DailyIdleTime, so the result always carries a concrete
            // rule.
            r.Rule = rule == ValidationRule.Undefined ? ValidationRule.DailyIdleTime : rule;
            r.State = ValidationResultState.Ok;
            
            // Only the first break of at least MinDailyIdleTimeShort in list order is examined.
            // Later, longer breaks are not considered.
            var fullDailyIdleTime = activities.FirstOrDefault(x => x.Type == ActivityType.Break && x.Duration >= options.MinDailyIdleTimeShort); //Legalább 11 órás
            if (fullDailyIdleTime != null)
            {
                // A rest shorter than MinDailyIdleTimeNormal is accepted only if another break in
                // the range [MinDailyIdleTimeShortPart1, MinDailyIdleTimeShort) exists anywhere in
                // the list. Otherwise the failure is dated at the end of the rest.
                if (fullDailyIdleTime.Duration < options.MinDailyIdleTimeNormal)
                {
                    var dailyIdleTimePart1 = activities.FirstOrDefault(x => x.Type == ActivityType.Break && x.Duration >= options.MinDailyIdleTimeShortPart1 && x.Duration < options.MinDailyIdleTimeShort); //Legalább 9 órás
                    if (dailyIdleTimePart1 == null)
                    {
                        r.Date = fullDailyIdleTime.EndDateUTC;
                        r.State = ValidationResultState.Failed;
                    }
                }
            }
            else
            {
                // With no qualifying break, the failure is dated at midnight of the first
                // activity's start day. For an empty list it is default(DateTime).
                r.Date = activities.Select(x => x.StartDateUTC.Date).FirstOrDefault();
                r.State = ValidationResultState.Failed;
            }

            // Exactly one result is always returned, either Ok or Failed.
            results.Add(r);
            return results;
        }
    }
}
