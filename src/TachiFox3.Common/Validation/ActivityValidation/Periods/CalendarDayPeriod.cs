/*
 * Marks a period as one calendar day; all behaviour comes from the base period.
 */
using TachiFox3.Common.Light.Models.Validation;

namespace TachiFox3.Validation.ActivityValidation.Periods
{
    public class CalendarDayPeriod : AbstractPeriod
    {
        public CalendarDayPeriod()
        {

        }
    }
}
