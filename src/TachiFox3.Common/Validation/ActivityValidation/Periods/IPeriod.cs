/*
 * Contract for a span of validatable activities with a start, an end and a duration, where
 * UpdateDuration recomputes the duration from the current data.
 */
using System;
using System.Collections.Generic;
using TachiFox3.Common.Light.Models.Validation;

namespace TachiFox3.Validation.ActivityValidation.Periods
{
    public interface IPeriod
    {
        DateTime StartDateUTC { get; set; }
        DateTime EndDateUTC { get; set; }
        TimeSpan Duration { get; set; }
        IList<IValidatableActivity> Activities { get; set; }
        void UpdateDuration();
    }
}
