/*
 * Describes one typed, timed activity; Duration has no setter here, so it is set through
 * UpdateDuration.
 */
using System;

namespace TachiFox3.Common.Light.Models.Validation
{
    public interface IValidatableActivity
    {
        DateTime StartDateUTC { get; set; }
        DateTime EndDateUTC { get; set; }
        TimeSpan Duration { get; }
        ActivityType Type { get; set; }

        void UpdateDuration();
        IValidatableActivity DeepCopy();
    }
}
