/*
 * Weekly idle period that adds an IsShort flag for callers to set; the base period supplies the
 * dates and duration.
 */
using TachiFox3.Common.Light.Models.Validation;

namespace TachiFox3.Validation.ActivityValidation.Periods
{
    public class WeeklyIdlePeriod : AbstractPeriod
    {

        public bool IsShort { get; set; }

        public WeeklyIdlePeriod()
        {
        }
    }
}
