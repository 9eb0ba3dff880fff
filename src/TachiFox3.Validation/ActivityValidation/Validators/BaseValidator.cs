using System;
using System.Collections.Generic;
using TachiFox3.Common.Light.Extensions;
using TachiFox3.Common.Light.Models;
using TachiFox3.Common.Light.Models.Validation;
using TachiFox3.Validation.ActivityValidation.Options;

namespace TachiFox3.Validation.ActivityValidation.Validators
{
    /// <summary>
    /// A kiegészítő ellenőrzések számítási logikában van közös kód.
    /// Itt letároljuk .
    /// </summary>
    /// <typeparam name="TValidator"></typeparam>
    public abstract class BaseValidator<TValidator>
    {
        /// <summary>
        /// A kiegészítő validációs logikai lépés végrehajtása
        /// </summary>
        /// <param name="list">Az aktuálisan vizsgált tevékenységek listája</param>
        /// <param name="options">Validátor beállításai</param>
        public abstract IList<IValidationResult> Validate(IList<IValidatableActivity> activities, IValidationOption options,
            ValidationRule rule);


        /// <summary>
        /// Összehasonlítási logikája
        /// </summary>
        /// <param name="currentValue">Aktuális érték</param>
        /// <param name="o">Operátor</param>
        /// <param name="limitingValue">Limitáló érték</param>
        /// <returns></returns>
        protected static bool Compare(TimeSpan currentValue, ValidationOptionComparison o, TimeSpan limitingValue)
        {
            // A comparison value not handled below falls through the switch and yields false, so
            // the check counts as not met.
            var comparisonResult = false;

            switch (o)
            {
                case ValidationOptionComparison.EqualTo:
                    comparisonResult = currentValue == limitingValue;
                    break;

                case ValidationOptionComparison.NotEqualTo:
                    comparisonResult = currentValue != limitingValue;
                    break;

                case ValidationOptionComparison.LessThan:
                    comparisonResult = currentValue < limitingValue;
                    break;

                case ValidationOptionComparison.LessThanOrEqualTo:
                    comparisonResult = currentValue <= limitingValue;
                    break;

                case ValidationOptionComparison.GreaterThan:
                    comparisonResult = currentValue > limitingValue;
                    break;

                case ValidationOptionComparison.GreaterThanOrEqualTo:
                    comparisonResult = currentValue >= limitingValue;
                    break;
            }

            return comparisonResult;
        }

        /// <summary>
        /// Kiszámítja a szabálysértés időpontját.
        /// </summary>
        /// <param name="exact">Pontos-e az időpont.</param>
        /// <param name="activity">Aktuális tevékenység amelynek végét igeljuk meg hogy beleesett-e a szabálysértés</param>
        /// <param name="current">Aktuális eltelt idő a tevékenységben</param>
        /// <param name="limiter">Beállítás értéke</param>
        /// <returns>A szabálysértés időpontja.</returns>
        protected static DateTime GetInfractionTime(bool exact, IValidatableActivity activity, TimeSpan current, TimeSpan limiter)
        {
            var result = default(DateTime);

            // The exact time is the moment the running total crossed the limit. For example, an
            // activity ending at 14:00 with current 4:30 and limiter 4:00 gives 14:00 - 0:30 =
            // 13:30.
            if (exact)
            {
                var timeDiff = current - limiter;
                result = activity.EndDateUTC - timeDiff;
            }
            else
            {
                // Without exact timing, the whole activity is blamed and the infraction is placed
                // at its start.
                result = activity.StartDateUTC;
            }

            return result;
        }
    }
}
