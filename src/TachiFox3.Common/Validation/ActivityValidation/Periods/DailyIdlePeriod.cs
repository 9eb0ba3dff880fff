/*
 * After UpdateDuration, an idle period's duration is the sum of its activities' durations instead
 * of end minus start, so gaps drop out: activities of 3 h and 9 h spread over 14 h give 12 h.
 */
using TachiFox3.Common.Light.Models.Validation;
using System;

namespace TachiFox3.Validation.ActivityValidation.Periods
{
    public class DailyIdlePeriod : AbstractPeriod
    {
        public override void UpdateDuration()
        {
            long ticks = 0;

            foreach (var activity in Activities)
            {
                ticks += activity.Duration.Ticks;
            }

            _duration = new TimeSpan(ticks);
        }
    }
}
