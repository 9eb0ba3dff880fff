/*
 * Checks working-time breaks block by block. Activities between the first and last non-break entry
 * are split at breaks of at least MinDailyIdleTimeShort, and each block is checked against
 * MaxWorkingDayShort and MaxWorkingDayLong. Within a block, breaks shorter than MinBreakShort
 * count as work and longer ones count as rest. A block fails when a single stretch goes over a
 * limit, or when the work total goes over it while the rest total is below MinBreakMedium or
 * MinBreakLong respectively; FindOvertime then dates the failure at the moment the running work
 * total crossed the limit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TachiFox3.Common.Light.Extensions;
using TachiFox3.Common.Light.Models;
using TachiFox3.Common.Light.Models.Validation;
using TachiFox3.Validation.ActivityValidation.Options;
using TachiFox3.Validation.Services;

namespace TachiFox3.Validation.ActivityValidation.Validators.Extended
{
    /// <summary>
    /// Napi munkaidőből levonandó különböző szünetek figyelese.
    /// </summary>
    public class DailyWorkingIdleTimeValidator : BaseValidator<DailyWorkingIdleTimeValidator>
    {
        /// <summary>
        /// Supplies the per-block activity list that the checks run on.
        /// </summary>
        private readonly IActivityValidationHelperService _helperService;

        /// <summary>
        /// Validátort itt példányosítjuk és itt adjuk át a hívó kódnak.
        /// <param name="options">Validációs szabály opciói</param>
        /// </summary>
        public DailyWorkingIdleTimeValidator(IActivityValidationHelperService helperService)
        {
            _helperService = helperService;
        }

        /// <summary>
        /// Napi munkaidőre vonatkozó kiegészítő validációs szabály keret
        /// </summary>
        /// <param name="list">Tevékenységek listája, a listára szűrve.</param>
        /// <param name="options">Validációs szabály opciói</param>
        /// <returns>Validációs eredmények</returns>
        public override IList<IValidationResult> Validate(IList<IValidatableActivity> activities, IValidationOption options, ValidationRule rule)
        {
            List<IValidationResult> results = new List<IValidationResult>();

            // If every activity is a break, both values stay DateTime.MinValue, so the filter
            // below keeps only activities ending exactly at that value.
            var firstActivity = default(DateTime);
            var lastActivity = default(DateTime);

            // Megkeressük a legelső és a legutolsó tevékenységet, amely nem pihenés
            if (activities.ToList().FindIndex(x => x.Type != ActivityType.Break) >= 0)
            {
                // The first and last non-break entries are taken in list order, not sorted by
                // time. DefaultIfEmpty never applies here, because the guard above found at least
                // one non-break entry.
                firstActivity =
                    activities
                    .Where(x => x.Type != ActivityType.Break)
                    .DefaultIfEmpty()
                    .FirstOrDefault().StartDateUTC;

                lastActivity =
                    activities
                    .Where(x => x.Type != ActivityType.Break)
                    .DefaultIfEmpty()
                    .LastOrDefault().EndDateUTC;
            }

            var workingDayList
                = new List<List<IValidatableActivity>>();

            // Trims leading and trailing breaks. The query is lazy and is evaluated again at each
            // ToList or foreach below.
            IEnumerable<IValidatableActivity> workingDayBlocks
                = activities
                .Where(x => x.StartDateUTC >= firstActivity && x.EndDateUTC <= lastActivity);

            //Tevékenységek szétszedése 9 órás blokkokra
            if (workingDayBlocks.ToList().FindIndex(x => x.Type == ActivityType.Break && x.Duration >= options.MinDailyIdleTimeShort) > 0)
            {
                // Splitting runs only when a long break sits at an index above zero. Each long
                // break closes the current block and is dropped. Two long breaks in a row add an
                // empty block, but an empty trailing block is not added.
                var actualWorkingDayBlockList = new List<IValidatableActivity>();
                foreach (var w in workingDayBlocks)
                {
                    if (w.Duration >= options.MinDailyIdleTimeShort && w.Type == ActivityType.Break)
                    {
                        workingDayList.Add(actualWorkingDayBlockList);
                        actualWorkingDayBlockList = new List<IValidatableActivity>();
                    }
                    else
                    {
                        actualWorkingDayBlockList.Add(w);
                    }
                }

                if (actualWorkingDayBlockList.Count > 0)
                    workingDayList.Add(actualWorkingDayBlockList);
            }
            else
            {
                // Without such a break, the whole trimmed range forms one block.
                workingDayList.Add(workingDayBlocks.ToList());
            }

            foreach (var s in workingDayList)
            {
                var mergedAct = _helperService.MergeWorkingActivitiesAndCopy(s);

                // Work time is every non-break entry plus every break shorter than MinBreakShort.
                var nonCountableActivities
                    = mergedAct
                    .Where(x => x.Type != ActivityType.Break || (x.Type == ActivityType.Break && x.Duration < options.MinBreakShort));

                var countableActivities
                    =
                     mergedAct
                     .Where(x => x.Type == ActivityType.Break && x.Duration >= options.MinBreakShort);

                // acts is not in time order; FindOvertime sorts it itself.
                var acts = nonCountableActivities.Concat(countableActivities);
                var sharedNonCountableTime = new TimeSpan(nonCountableActivities.Sum(x => x.Duration.Ticks));
                var sharedCountableTime = new TimeSpan(countableActivities.Sum(x => x.Duration.Ticks));

                // Index of the first single work entry over each limit, in the list order of
                // nonCountableActivities, or -1 if there is none.
                var workingBlockIndex6 = nonCountableActivities.ToList().FindIndex(x => x.Duration > options.MaxWorkingDayShort);
                var workingBlockIndex9 = nonCountableActivities.ToList().FindIndex(x => x.Duration > options.MaxWorkingDayLong);

                // One stretch over the short limit fails directly. Example: with a 6:00 limit and
                // work from 07:00 to 14:00, current is 7:00, so with exact times the result is
                // 14:00 minus 1:00, which is 13:00.
                if (workingBlockIndex6 >= 0)
                {
                    var r = new ValidationResult();
                    r.State = ValidationResultState.Failed;
                    r.Date = GetInfractionTime(options.GetExactInfractionTime, nonCountableActivities.ToList().ElementAt(workingBlockIndex6), nonCountableActivities.ToList().ElementAt(workingBlockIndex6).Duration, options.MaxWorkingDayShort);
                    r.Remark = r.Date.TimeOfDay.ToHourMinuteString();
                    r.Rule = ValidationRule.DailyWorkingRest;

                    results.Add(r);
                }
                else if (sharedNonCountableTime > options.MaxWorkingDayShort && sharedNonCountableTime <= options.MaxWorkingDayLong)
                {
                    // The continue skips the long-limit checks, which cannot fire here, because a
                    // single entry over MaxWorkingDayLong would push the total above it.
                    if (sharedCountableTime >= options.MinBreakMedium)
                        continue; // Ha hat 30 perces van
                    else
                    {
                        var r = new ValidationResult();
                        r.State = ValidationResultState.Failed;
                        r.Date = FindOvertime(acts, options.MaxWorkingDayShort);
                        r.Remark = r.Date.TimeOfDay.ToHourMinuteString();
                        r.Rule = ValidationRule.DailyWorkingRest;

                        results.Add(r);
                    }
                }

                // The same single-stretch check against the long limit, reported under
                // DailyDrivingRest. An entry over both limits adds a result from each check.
                if (workingBlockIndex9 >= 0)
                {
                    var r = new ValidationResult();
                    r.State = ValidationResultState.Failed;
                    r.Date = GetInfractionTime(options.GetExactInfractionTime, nonCountableActivities.ToList().ElementAt(workingBlockIndex9), nonCountableActivities.ToList().ElementAt(workingBlockIndex9).Duration, options.MaxWorkingDayLong);
                    r.Remark = r.Date.TimeOfDay.ToHourMinuteString();
                    r.Rule = ValidationRule.DailyDrivingRest;

                    results.Add(r);
                }
                else if (sharedNonCountableTime > options.MaxWorkingDayLong)
                {
                    // This is the last check in the loop, so continue here only moves on to the
                    // next block.
                    if (sharedCountableTime >= options.MinBreakLong)
                        continue; // Ha hat 45 perces van
                    else
                    {
                        var r = new ValidationResult();
                        r.State = ValidationResultState.Failed;
                        r.Date = FindOvertime(acts, options.MaxWorkingDayLong);
                        r.Remark = r.Date.TimeOfDay.ToHourMinuteString();
                        r.Rule = ValidationRule.DailyDrivingRest;

                        results.Add(r);
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Walks the entries by start time, adds up work time, and returns the point inside the
        /// entry where the sum first goes over timeLimit. Example: with a 6:00 limit and 5:00
        /// already summed, work from 12:00 to 13:30 brings the sum to 6:30, so the result is 13:30
        /// minus 0:30, which is 13:00. If the limit is never exceeded, default(DateTime) is
        /// returned.
        /// </summary>
        private DateTime FindOvertime(IEnumerable<IValidatableActivity> mergedAct, TimeSpan timeLimit)
        {
            var result = default(DateTime);
            var timeSum = default(TimeSpan);

            foreach (var m in mergedAct.OrderBy(x => x.StartDateUTC))
            {
                // Here a break counts as work when it is below a fixed 15 minutes, independent of
                // the options.MinBreakShort used to split the entries in Validate.
                if (m.Type != ActivityType.Break || (m.Type == ActivityType.Break && m.Duration < new TimeSpan(0, 15, 0)))
                {
                    timeSum += m.Duration;
                    if (timeSum > timeLimit)
                    {
                        result = m.EndDateUTC - (timeSum - timeLimit);
                        break;
                    }
                }
            }

            return result;
        }

        private static void Reset(TimeSpan dt, TimeSpan it)
        {
            dt = default(TimeSpan);
            it = default(TimeSpan);
        }
    }
}
