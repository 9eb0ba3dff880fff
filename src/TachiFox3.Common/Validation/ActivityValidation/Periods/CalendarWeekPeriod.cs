/*
 * Marks a period as one calendar week; all behaviour comes from the base period.
 */
using TachiFox3.Common.Light.Models.Validation;

namespace TachiFox3.Validation.ActivityValidation.Periods
{
    public class CalendarWeekPeriod : AbstractPeriod
    {
        public CalendarWeekPeriod()
        {

        }
    }
}
