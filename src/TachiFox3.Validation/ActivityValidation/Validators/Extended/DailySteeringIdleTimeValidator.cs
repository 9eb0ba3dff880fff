/*
 * Scans a driver's activities, grouped into calendar days by the helper service, and reports each
 * point where continuous driving goes over MaxSteeringPeriodWithoutBreak without a qualifying
 * break. Driving time and break time build up in two running totals that carry across calendar
 * days. A break total that reaches MinBreakLong resets both totals, and a short first break
 * followed by a medium one can add up to that reset. Every failure adds a result dated by the
 * shared GetInfractionTime and clears both totals, so counting starts again. A final check after
 * the loop reports driving that is still over the limit when the input ends.
 */
using System;
using System.Collections.Generic;
using TachiFox3.Common.Light.Extensions;
using TachiFox3.Common.Light.Models;
using TachiFox3.Common.Light.Models.Validation;
using TachiFox3.Validation.ActivityValidation.Options;
using TachiFox3.Validation.ActivityValidation.Periods;
using TachiFox3.Validation.Services;

namespace TachiFox3.Validation.ActivityValidation.Validators.Extended
{
    /// <summary>
    /// Napi vezetési időből levonandó különböző szünetek figyelese.
    /// </summary>
    public class DailySteeringIdleTimeValidator : BaseValidator<DailySteeringIdleTimeValidator>
    {
        /// <summary>
        /// Supplies the calendar-day grouping and the rounded length that each qualifying break
        /// adds to the idle total.
        /// </summary>
        private readonly IActivityValidationHelperService _helperService;

        /// <summary>
        /// Validátort itt példányosítjuk és itt adjuk át a hívó kódnak.
        /// <param name="options">Validációs szabály opciói</param>
        /// </summary>
        public DailySteeringIdleTimeValidator(IActivityValidationHelperService helperService)
        {
            _helperService = helperService;
        }


        /// <summary>
        /// Napi vezetési időből levonandó periodusok figyelése:
        /// 1. 4 órás perdoducok leszámítása(rövid,közepes-hosszú) 
        /// 2. 45 percnyi periodus átváltása a mellette levő, nem számitott tevékenységbe.
        /// </summary>
        /// <param name="list">Tevékenységek listája, a listára szűrve.</param>
        /// <param name="options">Validációs szabály opciói</param>
        /// <returns>Validációs eredmények</returns>
        public override IList<IValidationResult> Validate(IList<IValidatableActivity> activities, IValidationOption options, ValidationRule rule)
        {
            // r is filled only on failure, and a fresh object replaces it after each add, so
            // results already added are not overwritten.
            List<IValidationResult> results = new List<IValidationResult>();
            var r = new ValidationResult();

            // Running totals for the current driving period. They are not reset between calendar
            // days, so a period can span midnight.
            var sharedDrivingHours = default(TimeSpan);
            var sharedIdleTime = default(TimeSpan);

            var periods = _helperService.GetCalendarDays(activities);

            foreach(var p in periods)
            {
                foreach(var act in p.Activities)
                {
                    // A single steering activity longer than the limit fails at once, but only
                    // while no driving is pending. Example: with a 4:30 limit and driving from
                    // 08:00 to 13:00, current is 5:00, so with exact times the result is 13:00
                    // minus 0:30, which is 12:30; otherwise it is 08:00.
                    if(act.Type == ActivityType.Steering && sharedDrivingHours == TimeSpan.Zero && act.Duration > options.MaxSteeringPeriodWithoutBreak)
                    {
                        sharedDrivingHours += act.Duration;
                        r.Rule = rule;
                        r.State = ValidationResultState.Failed;
                        r.Date = GetInfractionTime(options.GetExactInfractionTime, act, sharedDrivingHours, options.MaxSteeringPeriodWithoutBreak);
                        r.Remark = r.Date.TimeOfDay.ToHourMinuteString();

                        results.Add(r);
                        sharedDrivingHours = default(TimeSpan);
                        sharedIdleTime = default(TimeSpan);

                        r = new ValidationResult();
                    }
                    else
                    {
                        // While driving is within the limit, driving adds up, and Break or
                        // Available entries count only from MinBreakShort upward. Once the idle
                        // total has reached MinBreakShort, a further break counts only if it is at
                        // least MinBreakMedium. Shorter breaks and other activity types are
                        // ignored.
                        if(sharedDrivingHours <= options.MaxSteeringPeriodWithoutBreak)
                        {
                            if (act.Type == ActivityType.Steering)
                                sharedDrivingHours += act.Duration;
                            else if(act.Type == ActivityType.Break || act.Type == ActivityType.Available)
                            {
                                if (act.Duration >= options.MinBreakShort)
                                {
                                    if (sharedIdleTime >= options.MinBreakShort)
                                    {
                                        if (act.Duration >= options.MinBreakMedium)
                                        {
                                            sharedIdleTime += _helperService.RoundBreak(act, options, false);
                                        }
                                    }
                                    else
                                    {
                                        sharedIdleTime += _helperService.RoundBreak(act, options, false);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Driving is already over the limit, so the next break decides the
                            // outcome. Only a medium break that completes an earlier short one is
                            // accepted; any other break fails.
                            if(act.Type == ActivityType.Break || act.Type == ActivityType.Available)
                            {
                                if(act.Duration >= options.MinBreakMedium)
                                {
                                    if (sharedIdleTime >= options.MinBreakShort)
                                    {
                                        sharedIdleTime += _helperService.RoundBreak(act, options, false);
                                    }
                                    else
                                    {
                                        r.State = ValidationResultState.Failed;
                                        r.Rule = rule;
                                        // The time is derived from driving plus this break, so
                                        // with exact times it lands where the limit was crossed if
                                        // the break directly follows the driving.
                                        r.Date = GetInfractionTime(options.GetExactInfractionTime, act, sharedDrivingHours + act.Duration, options.MaxSteeringPeriodWithoutBreak);
                                        r.Remark = r.Date.TimeOfDay.ToHourMinuteString();

                                        results.Add(r);
                                        sharedDrivingHours = default(TimeSpan);
                                        sharedIdleTime = default(TimeSpan);

                                        r = new ValidationResult();
                                    }
                                }
                                else
                                {
                                    // Example: 4:40 of driving, a 4:30 limit and a 20-minute break
                                    // from 10:00 to 10:20 that is below MinBreakMedium. Current is
                                    // 5:00 and the overshoot is 0:30, so the exact time is 09:50.
                                    r.Rule = rule;
                                    r.State = ValidationResultState.Failed;
                                    r.Date = GetInfractionTime(options.GetExactInfractionTime, act, sharedDrivingHours + act.Duration, options.MaxSteeringPeriodWithoutBreak);
                                    r.Remark = r.Date.TimeOfDay.ToHourMinuteString();

                                    results.Add(r);
                                    sharedDrivingHours = default(TimeSpan);
                                    sharedIdleTime = default(TimeSpan);

                                    r = new ValidationResult();
                                }

                            }
                            else if (act.Type == ActivityType.Steering)
                                sharedDrivingHours += act.Duration;
                        }

                        // Reached after every activity that did not take the first branch. A full
                        // idle total starts a new driving period.
                        if (sharedIdleTime >= options.MinBreakLong)
                        {
                            sharedDrivingHours = default(TimeSpan);
                            sharedIdleTime = default(TimeSpan);
                        }
                    }
                }
            }

            // Driving still over the limit with no deciding break is reported once, dated from the
            // last activity of the input list, which may itself be a break.
            if (sharedDrivingHours > options.MaxSteeringPeriodWithoutBreak)
            {
                r.Rule = rule;
                r.State = ValidationResultState.Failed;
                r.Date = GetInfractionTime(options.GetExactInfractionTime, activities[activities.Count - 1], sharedDrivingHours, options.MaxSteeringPeriodWithoutBreak);
                r.Remark = r.Date.TimeOfDay.ToHourMinuteString();

                results.Add(r);
            }

            return results;
        }

        private static void Reset(TimeSpan dt, TimeSpan it)
        {
            dt = TimeSpan.MinValue;
            it = TimeSpan.MinValue;
        }
    }
}
