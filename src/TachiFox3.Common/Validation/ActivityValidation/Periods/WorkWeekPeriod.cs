/*
 * Work-week period that also holds its 24-hour periods, starting with an empty list, and reports
 * how many it holds.
 */
using System.Collections.Generic;
using TachiFox3.Common.Light.Models.Validation;

namespace TachiFox3.Validation.ActivityValidation.Periods
{
    public class WorkWeekPeriod : AbstractPeriod
    {
        public WorkWeekPeriod()
        {
            TwentyFourHourPeriods = new List<TwentyFourHourPeriod>();
        }

        public IList<TwentyFourHourPeriod> TwentyFourHourPeriods { get; set; }
        public int NoTwentyFourHourPeriods { get { return TwentyFourHourPeriods.Count; } }
    }
}
