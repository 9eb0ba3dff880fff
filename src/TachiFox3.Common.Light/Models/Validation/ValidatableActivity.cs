/*
 * Plain activity record whose Duration is stored rather than computed, so it stays stale until
 * UpdateDuration runs after date changes.
 */
using System;

namespace TachiFox3.Common.Light.Models.Validation
{
    public class ValidatableActivity : IValidatableActivity
    {
        public ValidatableActivity()
        {
        }

        public ValidatableActivity(IValidatableActivity activity)
        {
            StartDateUTC = activity.StartDateUTC;
            EndDateUTC = activity.EndDateUTC;
            // Copies the stored Duration as is, without recomputing it from the dates.
            Duration = activity.Duration;
            Type = activity.Type;
        }

        public DateTime StartDateUTC { get; set; }
        public DateTime EndDateUTC { get; set; }
        public TimeSpan Duration { get; private set; }
        public ActivityType Type { get; set; }

        /// <summary>
        /// Sets the duration from the dates; called after the dates are changed.
        /// </summary>
        public void UpdateDuration()
        {
            Duration = EndDateUTC - StartDateUTC;
        }

        public IValidatableActivity DeepCopy()
        {
            // Every member is a value type, so the copy's later changes leave this instance
            // unchanged.
            return new ValidatableActivity(this);
        }
    }
}
