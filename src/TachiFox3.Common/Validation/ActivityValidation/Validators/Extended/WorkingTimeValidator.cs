using System;
using System.Collections.Generic;
using System.Linq;
using TachiFox3.Common.Light.Extensions;
using TachiFox3.Common.Light.Models;
using TachiFox3.Common.Light.Models.BinaryData;
using TachiFox3.Common.Light.Models.Validation;
using TachiFox3.Validation.ActivityValidation.Options;

namespace TachiFox3.Validation.ActivityValidation.Validators.Extended
{
    public class WorkingTimeValidator : BaseValidator<WorkingTimeValidator>
    {
        public TimeSpan GetActivityDuration(
            IList<IValidatableActivity> activities,
            IValidationOption options)
        {
            var list = activities.Where(x => 
                x.Type == ActivityType.Working ||
                x.Type == ActivityType.Driver_1 ||
                x.Type == ActivityType.Driver_2 ||
                (x.Type == ActivityType.Break && x.Duration < options.MinBreakShort));

            var ts = new TimeSpan(list.Sum(x => x.Duration.Ticks));
            return ts;
        }
    }
}
