/*
 * Cuts a time-ordered list of validatable activities into periods (calendar days, 24-hour working
 * periods, daily and weekly idle periods, a calendar week) and offers list helpers that clip,
 * merge, gap-fill and split activities. GetActivitiesForDuration clips and pads DeepCopy results
 * rather than the items passed in, and several period builders go through it. MergeActivities,
 * MergeWorkingActivities and FillWithBreaks instead edit what they are given, so the *AndCopy
 * wrappers run them on DeepCopy results. Get24HourPeriods calls Get24HourPeriod on the shrinking
 * tail of the list, and GetDailyIdlePeriods builds on it and on GetCalendarDays. Position is taken
 * as time order throughout, so first, last and SkipWhile lookups only make sense on lists sorted
 * by StartDateUTC.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using TachiFox3.Common.Light.Extensions;
using TachiFox3.Common.Light.Models;
using TachiFox3.Common.Light.Models.Validation;
using TachiFox3.Validation.ActivityValidation.Options;
using TachiFox3.Validation.ActivityValidation.Periods;

namespace TachiFox3.Validation.Services
{
    ///<Summary>
    /// Helper Service that tidies up the WorkingTimeData by:
    /// - merging same activities continuously to take zero seconds working activities out of the dataset
    /// - filling the empty spaces between ativites at the beginning and end with DayBreaks
    /// - moving continuous groups of calendar days into a current period
    ///</Summary>
    
    public class ActivityValidationHelperService : IActivityValidationHelperService
    {
        /// <summary>
        /// Upper bound on the passes of the loop in Get24HourPeriods; because the check is cnt++
        /// starting from 1, the loop body runs at most 99,999 times.
        /// </summary>
        private int maxIterations = 100000;

        public ActivityValidationHelperService()
        {

        }

        #region Period Helper

        /// <summary>
        /// Builds the calendar day of the first activity: midnight of its start date up to the
        /// following midnight, with the overlapping activities taken through
        /// GetActivitiesForDuration in its default TrimBoth mode. Only the first activity's date
        /// matters, and later dates are ignored. Returns null for an empty list or when nothing
        /// overlaps the window. Example: a first activity starting 14:30 gives a window from 00:00
        /// that day to 00:00 the next.
        /// </summary>
        public IPeriod GetCalendarDay(IList<IValidatableActivity> activities)
        {
            CalendarDayPeriod calendarDay = null;

            TimeSpan startOfDay = new TimeSpan(0, 0, 0);
            // A TimeSpan of 24 hours is one whole day, so adding its ticks to a date gives the
            // next midnight, not the last instant of the same day.
            TimeSpan endOfDay = new TimeSpan(24, 0, 0);

            IValidatableActivity firstActivity = activities.FirstOrDefault();

            if (firstActivity != null)
            {
                calendarDay = new CalendarDayPeriod();

                DateTime firstActivityDate = firstActivity.StartDateUTC.Date;

                calendarDay.StartDateUTC = firstActivityDate.AddTicks(startOfDay.Ticks);

                calendarDay.EndDateUTC = firstActivityDate.AddTicks(endOfDay.Ticks);

                calendarDay.Activities = this.GetActivitiesForDuration(activities, calendarDay.StartDateUTC, calendarDay.EndDateUTC);

                if (calendarDay.Activities.Any())
                {
                    calendarDay.UpdateDuration();
                }
                else
                {
                    calendarDay = null;
                }

            }
            else
            {

            }

            return calendarDay;
        }

        /// <summary>
        /// Groups activities into one CalendarDayPeriod per date and returns them in order. An idle
        /// block from midnight is put ahead of the first activity, and another from the last
        /// activity's end to midnight is appended to the last day, so the outer days are padded to
        /// whole days. Activities within one date go into the current day, and zero-length ones are
        /// dropped. Activities crossing midnight are split by SplitActivityIntoDays, and a piece on
        /// a later date starts a new day. A null list yields an empty list, and activities added
        /// without splitting are the caller's own objects.
        /// </summary>
        public IList<IPeriod> GetCalendarDays(IList<IValidatableActivity> activities)
        {
            var calendarDays = new List<IPeriod>();

            if (activities == null) return calendarDays;

            TimeSpan startOfDay = new TimeSpan(0, 0, 0);
            TimeSpan endOfDay = new TimeSpan(24, 0, 0);

            CalendarDayPeriod currentDay = new CalendarDayPeriod();

            IValidatableActivity firstActivity = activities.FirstOrDefault();

            // Example: a first activity starting 06:15 gets a leading idle 00:00–06:15 so the
            // first day begins at midnight; a start exactly at 00:00 adds nothing.
            if (firstActivity != null && firstActivity.StartDateUTC.TimeOfDay != startOfDay)
            {
                ValidatableActivity validatableActivity = new ValidatableActivity();

                validatableActivity.StartDateUTC = new DateTime(firstActivity.StartDateUTC.Year, firstActivity.StartDateUTC.Month, firstActivity.StartDateUTC.Day).AddTicks(startOfDay.Ticks);

                validatableActivity.EndDateUTC = new DateTime(firstActivity.StartDateUTC.Year, firstActivity.StartDateUTC.Month, firstActivity.StartDateUTC.Day).AddTicks(firstActivity.StartDateUTC.TimeOfDay.Ticks);

                validatableActivity.Type = ActivityType.Idle;

                validatableActivity.UpdateDuration();

                currentDay.StartDateUTC = validatableActivity.StartDateUTC;

                currentDay.Activities.Add(validatableActivity);
            }
     
            foreach (IValidatableActivity activity in activities)
            {
                // An activity that starts and ends on the same date is appended to the current day
                // without comparing its date; new days are opened only in the split branch below.
                if (activity.StartDateUTC.Date == activity.EndDateUTC.Date)
                {
                    if (activity.Duration != TimeSpan.Zero)
                    {
                        currentDay.Activities.Add(activity);
                    }
                    else
                    {

                    }
                }
                else
                {
                    // Example: 22:00 to 02:00 next day splits into 22:00–24:00 and 00:00–02:00;
                    // the first piece matches the current day's date and is appended, the second
                    // stores the current day and opens a new one holding that piece.
                    IList<IValidatableActivity> activityDays = this.SplitActivityIntoDays(activity, endOfDay);

                    foreach (IValidatableActivity activityDay in activityDays)
                    {
                        if (activityDay.StartDateUTC.Date == currentDay.StartDateUTC.Date)
                        {
                            currentDay.Activities.Add(activityDay);
                        }
                        else
                        {
                            // The Contains check keeps a period from being stored twice, and empty
                            // periods are never stored.
                            if (!calendarDays.Contains(currentDay) && currentDay.Activities.Any())
                            {
                                calendarDays.Add(currentDay);
                            }

                            currentDay = new CalendarDayPeriod();
                            currentDay.Activities.Add(activityDay);
                        }
                    }

                    // A period whose start and end dates differ is closed right after the split:
                    // its duration is refreshed, it is stored, and a fresh period takes its place.
                    if (currentDay.StartDateUTC.Date != currentDay.EndDateUTC.Date)
                    {
                        if (!calendarDays.Contains(currentDay) && currentDay.Activities.Any())
                        {
                            currentDay.UpdateDuration();

                            calendarDays.Add(currentDay);

                            currentDay = new CalendarDayPeriod();
                        }
                        else
                        {

                        }
                    }
                }
            }

            // Stores the last open day, which the loop itself does not close.
            if (!calendarDays.Contains(currentDay) && currentDay.Activities.Any())
            {
                currentDay.UpdateDuration();

                calendarDays.Add(currentDay);
            }

            IValidatableActivity lastActivity = activities.LastOrDefault();

            // Example: the last activity ends 17:30, so an idle block 17:30–24:00 (6.5 h) is added
            // to the last stored day and that day's end moves to midnight; an end exactly at 00:00
            // adds nothing.
            if (lastActivity != null && lastActivity.EndDateUTC.TimeOfDay != startOfDay)
            {
                ValidatableActivity validatableActivity = new ValidatableActivity();

                validatableActivity.StartDateUTC = new DateTime(lastActivity.EndDateUTC.Year, lastActivity.EndDateUTC.Month, lastActivity.EndDateUTC.Day).AddTicks(lastActivity.EndDateUTC.TimeOfDay.Ticks);

                validatableActivity.EndDateUTC = new DateTime(lastActivity.EndDateUTC.Year, lastActivity.EndDateUTC.Month, lastActivity.EndDateUTC.Day).AddTicks(endOfDay.Ticks);

                validatableActivity.Type = ActivityType.Idle;

                validatableActivity.UpdateDuration();

                IPeriod period = calendarDays.LastOrDefault();

                period.EndDateUTC = validatableActivity.EndDateUTC;

                period.Activities.Add(validatableActivity);

                period.UpdateDuration();
            }

            return calendarDays;

        }


        /// <summary>
        /// Finds the first 24-hour working period, starting at the first non-idle activity, and
        /// returns null when every activity is idle. It works on DeepCopy results from that point
        /// on, merged so that back-to-back idle pieces form one block, and ends the period at the
        /// first idle block of at least 9 h. With cutLastBreak the period stops 11 h or 9 h into
        /// that block; without it the block is kept whole unless it reaches past 24 h from the
        /// start. Without any such block, the end is 24 h after the start or the end of the longest
        /// idle. Finally the end is moved to the end of the last activity kept.
        /// </summary>
        public IPeriod Get24HourPeriod(IList<IValidatableActivity> activities, bool cutLastBreak)
        {
            // 9 h is the shortest idle block that can close the period and 11 h the stretch kept
            // when that block starts early enough; both are fixed here rather than read from
            // validation options.
            TimeSpan dailyIdleTimeShort = new TimeSpan(9, 0, 0);
            TimeSpan dailyIdleTimeMedium = new TimeSpan(11, 0, 0);

            TimeSpan dailyDuration = new TimeSpan(24, 0, 0);

            TwentyFourHourPeriod currentDay = null;

            //Get first non-break activity
            IValidatableActivity firstNonBreakActivity = activities.FirstOrDefault(x => x.Type != ActivityType.Idle);

            //No activity found -> empty day -> no day
            if (firstNonBreakActivity != null)
            {
                currentDay = new TwentyFourHourPeriod();

                //Select all activites that start after the first non-break activity
                currentDay.StartDateUTC = firstNonBreakActivity.StartDateUTC;

                //Make a deep copy of the original data (necessary due to change of data)
                List<IValidatableActivity> tmp = activities.SkipWhile(x => x.StartDateUTC < firstNonBreakActivity.StartDateUTC).Select(x => x.DeepCopy()).ToList();

                //Order/Merge activities together to be sure all (daily)-idles are in one activity block
                IList<IValidatableActivity> mergedActivity = this.MergeActivitiesAndCopy(tmp);

                //Get end of day by getting the first idle activity >= 9h
                IValidatableActivity activityToCutDayAt = mergedActivity.FirstOrDefault(x => x.Type == ActivityType.Idle && x.Duration >= dailyIdleTimeShort);

                //Ane activity found 
                if (activityToCutDayAt != null)
                {
                    if (activityToCutDayAt.StartDateUTC <= activityToCutDayAt.StartDateUTC.AddTicks(currentDay.StartDateUTC.Add(dailyDuration).Add(-dailyIdleTimeShort).Ticks))
                    {
                        // cutLastBreak decides whether the closing idle block is cut short inside
                        // the period (true) or kept, up to the 24-hour limit, as part of it
                        // (false).
                        if (cutLastBreak)
                        {
                            // dayPeriodEnd is start + 13 h, the latest start at which an 11 h
                            // block still ends within 24 h. Example: day starts 06:00 and the
                            // block starts 17:00, before 19:00, so the period ends 04:00 next day;
                            // a block starting 20:00 ends the period at 05:00 (20:00 + 9 h).
                            DateTime dayPeriodEnd = currentDay.StartDateUTC.AddTicks(dailyDuration.Add(-dailyIdleTimeMedium).Ticks);

                            if (activityToCutDayAt.StartDateUTC <= dayPeriodEnd)
                            {
                                currentDay.EndDateUTC = activityToCutDayAt.StartDateUTC.AddTicks(dailyIdleTimeMedium.Ticks);
                            }
                            else
                            {
                                currentDay.EndDateUTC = activityToCutDayAt.StartDateUTC.AddTicks(dailyIdleTimeShort.Ticks);
                                currentDay.UpdateDuration();
                            }

                            //Get activity for the day from the first activity of the day until the end of the day
                            currentDay.Activities = this.GetActivitiesForDuration(mergedActivity, currentDay.StartDateUTC, currentDay.EndDateUTC).ToList();

                            //Update the duration for 24-hour-day
                            currentDay.UpdateDuration();
                        }
                        else
                        {
                            ValidationOptionDurationTrimMode trimMode;

                            // Example: day starts 06:00. An idle block 21:00–09:00 ends after
                            // 06:00 next day, so the period is cut at exactly 24 h with TrimBoth.
                            // A block 19:00–05:30 gives an end of 04:00 (19:00 + 9 h) with mode
                            // None, which keeps the block untrimmed; the final step below then
                            // moves the end to the block's real end, 05:30.
                            if (activityToCutDayAt.EndDateUTC >= currentDay.StartDateUTC.AddTicks(dailyDuration.Ticks))
                            {
                                currentDay.EndDateUTC = currentDay.StartDateUTC.AddTicks(dailyDuration.Ticks);
                                trimMode = ValidationOptionDurationTrimMode.TrimBoth;
                            }
                            else
                            {
                                currentDay.EndDateUTC = activityToCutDayAt.StartDateUTC.AddTicks(dailyIdleTimeShort.Ticks);
                                trimMode = ValidationOptionDurationTrimMode.None;
                            }
                            //Get activity for the day from the first activity of the day until the end of the day
                            currentDay.Activities = this.GetActivitiesForDuration(mergedActivity, currentDay.StartDateUTC, currentDay.EndDateUTC, trimMode).ToList();

                            //Update the duration for 24-hour-day
                            currentDay.UpdateDuration();
                        }
                    }
                    else
                    {
                        //Longest break within the day
                        IValidatableActivity activityToCutDayAtNonLimited = this.GetActivitiesForDuration(tmp, currentDay.StartDateUTC, currentDay.EndDateUTC, ValidationOptionDurationTrimMode.None).Where(x => x.Type == ActivityType.Idle).OrderByDescending(x => x.Duration).FirstOrDefault();

                        ValidationOptionDurationTrimMode trimMode;

                        // With cutLastBreak the period is simply the 24 hours from its start,
                        // clipped; otherwise it runs to the end of the longest idle found above,
                        // kept untrimmed.
                        if (cutLastBreak)
                        {
                            currentDay.EndDateUTC = currentDay.StartDateUTC.Add(dailyDuration);
                            trimMode = ValidationOptionDurationTrimMode.TrimBoth;
                        }
                        else
                        {
                            currentDay.EndDateUTC = activityToCutDayAtNonLimited.EndDateUTC;
                            trimMode = ValidationOptionDurationTrimMode.None;
                        }

                        //Get activity for the day from the first activity of the day until the end of the day
                        currentDay.Activities = this.GetActivitiesForDuration(tmp, currentDay.StartDateUTC, currentDay.EndDateUTC, trimMode).ToList();
                    }
                }
                else
                {
                    // Reached when no merged idle block reaches 9 h. The longest idle starting
                    // within 24 h of the day start is searched in the unmerged copies, so adjacent
                    // idle pieces are not summed here.
                    IValidatableActivity longestBreak = tmp.Where(x => x.Type == ActivityType.Idle && x.StartDateUTC < currentDay.StartDateUTC.Add(dailyDuration)).OrderByDescending(x => x.Duration).FirstOrDefault();

                    if (longestBreak != null)
                    {
                        // Example: day starts 08:00. If the longest break ends 14:30, which is 6.5
                        // h in and within 9 h, the period is the full 24 h to 08:00 next day; if
                        // it runs 20:00–02:00, ending 18 h in, the period ends at 02:00.
                        if ((longestBreak.EndDateUTC - currentDay.StartDateUTC) <= dailyIdleTimeShort)
                        {
                            currentDay.EndDateUTC = currentDay.StartDateUTC.Add(dailyDuration);
                        }
                        else
                        {
                            currentDay.EndDateUTC = longestBreak.EndDateUTC;
                        }
                    }
                    else
                    {
                        currentDay.EndDateUTC = currentDay.StartDateUTC.Add(dailyDuration);
                    }

                    //Get activity for the day from the first activity of the day until the end of the day
                    currentDay.Activities = this.GetActivitiesForDuration(tmp, currentDay.StartDateUTC, currentDay.EndDateUTC).ToList();
                }
            }
            else
            {

            }

            //Finally update the endDate with the new list of activities
            if (currentDay != null && currentDay.Activities.Count > 0)
            {
                // The period ends where its last kept activity ends; with TrimBoth this is the
                // clipped end, with None it can lie past the computed end, as when a rest block is
                // kept whole.
                currentDay.EndDateUTC = currentDay.Activities.Last().EndDateUTC;
            }

            //Update duration value
            if (currentDay != null)
            {
                currentDay.UpdateDuration();
            }

            return currentDay;
        }

        /// <summary>
        /// Splits the whole list into consecutive 24-hour periods by calling Get24HourPeriod on
        /// what remains after each period. Each pass drops leading activities before the next
        /// non-idle one, takes a period, then drops every activity that starts before the period's
        /// end. A non-idle activity cut off at the period end is carried over as a copy starting at
        /// that end, put at the front so the next period begins there. A cut idle remainder is
        /// dropped instead. The loop ends when no non-idle activity is left, when no period is
        /// returned, or at maxIterations.
        /// </summary>
        public IList<IPeriod> Get24HourPeriods(IList<IValidatableActivity> activities, bool cutLastBreak)
        {
            List<IPeriod> days = new List<IPeriod>();

            //Make a deep copy of the original data (necessary due to change of data)
            List<IValidatableActivity> tmpActivities = activities.Select(x => x.DeepCopy()).ToList();

            IValidatableActivity firstNonBreakActivity = tmpActivities.FirstOrDefault(x => x.Type != ActivityType.Idle);

            int cnt = 1;

            while (firstNonBreakActivity != null && cnt++ < maxIterations)
            {
                //Select all activites that start after the first non-break activity
                tmpActivities = tmpActivities.SkipWhile(x => x.StartDateUTC < firstNonBreakActivity.StartDateUTC).ToList();

                IPeriod currentPeriod = this.Get24HourPeriod(tmpActivities, cutLastBreak);

                if (currentPeriod != null)
                {
                    currentPeriod.UpdateDuration();

                    days.Add(currentPeriod);

                    // The activity that shares its start with the period's last activity and ends
                    // later is the one the period clipped; it is looked up in the unclipped list
                    // so its true end is still known.
                    IValidatableActivity overlappingActivity = tmpActivities.FirstOrDefault(x => x.EndDateUTC > currentPeriod.EndDateUTC && x.StartDateUTC == currentPeriod.Activities.LastOrDefault().StartDateUTC);

                    tmpActivities = tmpActivities.SkipWhile(x => x.StartDateUTC < currentPeriod.EndDateUTC).ToList();

                    // Example: driving 04:00–07:00 cut by a period ending 06:00 is re-added
                    // starting 06:00 with its end 07:00, while the original is skipped with the
                    // rest of the period.
                    if (overlappingActivity != null && overlappingActivity.Type != ActivityType.Idle)
                    {
                        IValidatableActivity overlapPart = overlappingActivity.DeepCopy();

                        overlapPart.StartDateUTC = currentPeriod.EndDateUTC;

                        tmpActivities.Insert(0, overlapPart);
                    }
                }
                else
                {
                    // Clearing the list makes the loop condition fail on the next check.
                    tmpActivities.Clear();
                }

                firstNonBreakActivity = tmpActivities.FirstOrDefault(x => x.Type != ActivityType.Idle);
            }

            // cnt only exceeds maxIterations when the cap stopped the loop, since the &&
            // short-circuit leaves cnt unchanged once no non-idle activity remains.
            if (cnt > maxIterations)
            {
            }

            return days;
        }

        /// <summary>
        /// Picks the daily rest from one period's activities, judged by the last activity, and
        /// returns null when that one is not idle. An idle of 11 h or more forms the rest alone,
        /// ending 24 h after the first activity's start if it lasts 24 h or more. An idle of 9 h up
        /// to 11 h is joined by the first earlier idle of 3 h up to 9 h, if any; a shorter last
        /// idle is returned alone. If the activities span more than 24 h, the last entry is
        /// replaced by the first part that SplitActivityAfterTimeSpan cuts from the last activity.
        /// </summary>
        public IPeriod GetDailyIdlePeriod(IList<IValidatableActivity> activities)
        {
            TimeSpan dailyBreakPart1 = new TimeSpan(3, 0, 0);
            TimeSpan dailyBreakPart2 = new TimeSpan(9, 0, 0);

            TimeSpan dailyIdleTimeShort = new TimeSpan(9, 0, 0);
            TimeSpan dailyIdleTimeMedium = new TimeSpan(11, 0, 0);
            TimeSpan dailyDuration = new TimeSpan(24, 0, 0);

            DailyIdlePeriod dailyIdlePeriod = null;
            
            IValidatableActivity activityToCutDayAt;

            IValidatableActivity lastActivity = activities.LastOrDefault();

            if (lastActivity != null)
            {
                if (lastActivity.Type == ActivityType.Idle)
                {
                    if (lastActivity.Duration >= dailyIdleTimeMedium)
                    {
                        dailyIdlePeriod = new DailyIdlePeriod();

                        if (lastActivity.Duration >= dailyDuration)
                        {
                            IValidatableActivity fullDayBreak = lastActivity.DeepCopy();

                            //Last activity ends 24 hours after the first activity of the day
                            fullDayBreak.EndDateUTC = activities.FirstOrDefault().StartDateUTC.AddTicks(dailyDuration.Ticks);

                            fullDayBreak.UpdateDuration();

                            dailyIdlePeriod.Activities.Add(fullDayBreak);
                        }
                        else
                        {
                            dailyIdlePeriod.Activities.Add(lastActivity);
                        }

                        dailyIdlePeriod.UpdateDuration();
                    }
                    else
                    {
                        //check for previous activities that have a breakthreshhold > dailyBreakPart1 && dailyBreakPart1 < dailyBreakPart2
                        if (lastActivity.Duration >= dailyIdleTimeShort)
                        {
                            // Example: a 3.5 h idle earlier in the day plus a closing 9.5 h idle
                            // give a two-part rest of 13 h; an earlier 2 h idle is too short and a
                            // 9 h one too long to qualify as the first part.
                            activityToCutDayAt = activities.FirstOrDefault(x => x.Type == ActivityType.Idle && dailyBreakPart1 <= x.Duration && x.Duration < dailyBreakPart2);

                            if (activityToCutDayAt != null)
                            {
                                dailyIdlePeriod = new DailyIdlePeriod();

                                dailyIdlePeriod.Activities.Add(activityToCutDayAt);

                                dailyIdlePeriod.UpdateDuration();
                            }
                            else
                            {

                            }

                            dailyIdlePeriod = dailyIdlePeriod ?? new DailyIdlePeriod();

                            dailyIdlePeriod.Activities.Add(lastActivity);

                            dailyIdlePeriod.UpdateDuration();
                        }
                        else
                        {
                            dailyIdlePeriod = new DailyIdlePeriod();

                            dailyIdlePeriod.Activities.Add(lastActivity);

                            dailyIdlePeriod.UpdateDuration();
                        }
                    }
                }
                else
                {

                }
            }
            else
            {

            }

            // Example: the first activity starts 06:00 and the last idle runs 22:00 to 09:00 next
            // day, a span of 27 h; it is split at 06:00 next day into 22:00–06:00 and 06:00–09:00,
            // and the first piece becomes the rest's last entry.
            if (lastActivity.EndDateUTC - activities.FirstOrDefault().StartDateUTC > dailyDuration)
            {
                IList<IValidatableActivity> cutActivities = this.SplitActivityAfterTimeSpan(lastActivity, activities.FirstOrDefault().StartDateUTC.TimeOfDay);

                if (dailyIdlePeriod != null)
                {
                    dailyIdlePeriod.Activities.RemoveAt(dailyIdlePeriod.Activities.Count - 1);
                    dailyIdlePeriod.Activities.Add(cutActivities.FirstOrDefault());
                    dailyIdlePeriod.Activities.FirstOrDefault().UpdateDuration();
                    dailyIdlePeriod.UpdateDuration();
                }
            }

            return dailyIdlePeriod;
        }

        /// <summary>
        /// Runs Get24HourPeriods and takes one daily rest from each period that yields one. When
        /// the number of 24-hour periods differs from the number of calendar days, every calendar
        /// date on which no rest starts gets a zero-length placeholder at its midnight.
        /// Placeholders are appended at the end of the result, so it is no longer in date order
        /// once any are added.
        /// </summary>
        public IList<IPeriod> GetDailyIdlePeriods(IList<IValidatableActivity> activities)
        {
            List<IPeriod> dailyIdlePeriods = new List<IPeriod>();

            // With cutLastBreak false each closing idle block keeps its full length, up to 24 h,
            // which the length checks in GetDailyIdlePeriod measure.
            IList<IPeriod> days = this.Get24HourPeriods(activities, false);

            if (days.Any())
            {
                foreach (IPeriod day in days)
                {
                    IPeriod dailyIdlePeriod = this.GetDailyIdlePeriod(day.Activities);

                    if (dailyIdlePeriod != null)
                    {
                        dailyIdlePeriod.UpdateDuration();

                        dailyIdlePeriods.Add(dailyIdlePeriod);
                    }
                }
            }

            IList<IPeriod> calDays = this.GetCalendarDays(activities);

            // Placeholders are only created when the counts differ; with equal counts, a date
            // without a rest gets none.
            if (days.Count != calDays.Count)
            {
                foreach (IPeriod calendarDay in calDays)
                {
                    IPeriod validDailyIdlePeriod = dailyIdlePeriods.FirstOrDefault(x => x.StartDateUTC.Date == calendarDay.StartDateUTC.Date);

                    if (validDailyIdlePeriod == null)
                    {
                        DailyIdlePeriod newDay = new DailyIdlePeriod();

                        newDay.StartDateUTC = calendarDay.StartDateUTC.Date;
                        newDay.EndDateUTC = newDay.StartDateUTC;
                        newDay.Duration = new TimeSpan(0);

                        // The placeholder is also inserted into days just after the period
                        // starting on the previous date, so a following missing date finds it;
                        // when no such period exists IndexOf gives -1 and the index becomes 0, the
                        // front.
                        IPeriod previousDay = days.FirstOrDefault(x => x.StartDateUTC.Date == newDay.StartDateUTC.AddDays(-1).Date);

                        int indexToInsert = days.IndexOf(previousDay)+1;

                        if (indexToInsert == -1) indexToInsert = 0;

                        days.Insert(indexToInsert, newDay);

                        dailyIdlePeriods.Add(newDay);
                    }
                }
            }

            return dailyIdlePeriods;
        }

        /// <summary>
        /// Builds a calendar week from the activities, clipped and padded at both ends of the week
        /// window with FillOrTrimBoth. Without start the week begins on a Monday chosen from the
        /// first activity; without end it lasts 7 days. An empty list gives an empty
        /// CalendarWeekPeriod.
        /// </summary>
        public IPeriod GetCalendarWeek(IList<IValidatableActivity> activities, DateTime? start, DateTime? end)
        {
            DateTime weekStart = DateTime.MinValue;
            DateTime weekEnd;

            IValidatableActivity firstActivity = activities.FirstOrDefault();

            if (firstActivity == null) return new CalendarWeekPeriod();

            if (!start.HasValue)
            {
                DateTime activityStartDay = firstActivity.StartDateUTC.Date;

                // The start is the first activity's own date if it is a Monday; otherwise the
                // Monday before if some activity starts on it, else the Monday after if some
                // activity starts there, else the Monday before anyway. DateTime.MinValue marks
                // that no Monday has been chosen yet.
                if (activityStartDay.DayOfWeek == DayOfWeek.Monday)
                {
                    weekStart = activityStartDay.Date;
                }
                else
                {
                    // Example: a first activity on a Wednesday gives (3 - 1 + 7) % 7 = 2 days back
                    // to Monday, and below (1 - 3 + 7) % 7 = 5 days forward to the next Monday;
                    // for a Sunday it is 6 back and 1 forward.
                    int daysToSubtract = ((int)firstActivity.StartDateUTC.DayOfWeek - (int)DayOfWeek.Monday + 7) % 7;

                    DateTime previousMonday = firstActivity.StartDateUTC.AddDays(-daysToSubtract);

                    if (activities.Any(x => x.StartDateUTC.Date == previousMonday.Date))
                    {
                        weekStart = previousMonday.Date;
                    }
                    else
                    {

                    }

                    if (weekStart == DateTime.MinValue)
                    {
                        int daysToAdd = ((int)DayOfWeek.Monday - (int)firstActivity.StartDateUTC.DayOfWeek + 7) % 7;

                        DateTime nextMonday = firstActivity.StartDateUTC.AddDays(daysToAdd);

                        if (activities.Any(x => x.StartDateUTC.Date == nextMonday.Date))
                        {
                            weekStart = nextMonday.Date;
                        }
                        else
                        {

                        }
                    }

                    if (weekStart == DateTime.MinValue)
                    {
                        weekStart = previousMonday.Date;
                    }
                    else
                    {

                    }
                }
            }
            else
            {
                // A given start is used as is, including any time of day, and is not moved to a
                // Monday.
                weekStart = start.Value;
            }

            if (!end.HasValue)
            {
                weekEnd = weekStart.AddDays(7);
            }
            else
            {
                weekEnd = end.Value;
            }

            CalendarWeekPeriod calendarWeekPeriod = new CalendarWeekPeriod();

            // Only the first and last activities are clipped or padded; gaps between inner
            // activities stay open.
            calendarWeekPeriod.Activities = this.GetActivitiesForDuration(activities, weekStart, weekEnd, ValidationOptionDurationTrimMode.FillOrTrimBoth);

            calendarWeekPeriod.UpdateDuration();

            return calendarWeekPeriod;
        }

        /// <summary>
        /// Turns every idle activity of at least 24 h into its own WeeklyIdlePeriod, marked IsShort
        /// when under 45 h. Example: a 30 h idle gives a short period, a 50 h idle a regular one.
        /// Adjacent idle blocks are not combined, so two back-to-back 20 h idles give no period,
        /// and the caller's own objects are placed in the periods.
        /// </summary>
        public IList<IPeriod> GetWeeklyIdlePeriods(IList<IValidatableActivity> activities)
        {
            TimeSpan weeklyIdleTimeShort = new TimeSpan(24, 0, 0);
            TimeSpan weeklyIdleTimeMedium = new TimeSpan(45, 0, 0);

            List<IPeriod> periods = new List<IPeriod>();

            foreach (IValidatableActivity activity in activities)
            {
                if (activity.Type == ActivityType.Idle && activity.Duration >= weeklyIdleTimeShort)
                {
                    WeeklyIdlePeriod weeklyIdlePeriod = new WeeklyIdlePeriod();

                    if (activity.Duration >= weeklyIdleTimeMedium)
                    {
                        weeklyIdlePeriod.IsShort = false;

                        weeklyIdlePeriod.Activities.Add(activity);
                    }
                    else
                    {
                        weeklyIdlePeriod.IsShort = true;

                        weeklyIdlePeriod.Activities.Add(activity);
                    }

                    weeklyIdlePeriod.UpdateDuration();

                    periods.Add(weeklyIdlePeriod);
                }
            }

            return periods;
        }

        /// <summary>
        /// Keeps every non-idle activity and idle gaps under 15 minutes as work time; a 10-minute
        /// idle counts, a 15-minute one does not.
        /// </summary>
        public IList<IValidatableActivity> GetWorkTime(IList<IValidatableActivity> activities)
        {
            TimeSpan minBreakTime = new TimeSpan(0, 15, 0);

            return activities.Where(x => x.Type != ActivityType.Idle || x.Duration < minBreakTime).ToList();
        }

        /// <summary>
        /// Counts activities whose start date equals lastDayOfWeek itself, so a value carrying a
        /// time of day matches nothing. Returns true only for two or more, so a single activity on
        /// that date, such as one idle block, gives false.
        /// </summary>
        public bool WorkedOnSunday(IList<IValidatableActivity> activities, DateTime lastDayOfWeek)
        {
            int activityCount = activities.Count(x => x.StartDateUTC.Date == lastDayOfWeek);

            if (activityCount > 1) return true;

            return false;
        }

        /// <summary>
        /// Splits at one cut into exactly two pieces: start up to the start date plus endOfDay, and
        /// the end date's midnight up to the original end. Example with endOfDay 24 h: 22:00–03:00
        /// gives 22:00–24:00 and 00:00–03:00. Dates strictly between the start and end dates are
        /// covered by neither piece, unlike in SplitActivityIntoDays.
        /// </summary>
        public IList<IValidatableActivity> SplitActivity(IValidatableActivity activity, TimeSpan endOfDay)
        {
            List<IValidatableActivity> activityList = new List<IValidatableActivity>();

            ValidatableActivity firstActivity = new ValidatableActivity(activity);

            firstActivity.EndDateUTC = new DateTime(firstActivity.StartDateUTC.Date.Year, firstActivity.StartDateUTC.Date.Month, firstActivity.StartDateUTC.Date.Day).Add(endOfDay);

            firstActivity.UpdateDuration();

            activityList.Add(firstActivity);

            IValidatableActivity secondActivity = activity.DeepCopy();

            secondActivity.StartDateUTC = new DateTime(secondActivity.EndDateUTC.Date.Year, secondActivity.EndDateUTC.Date.Month, secondActivity.EndDateUTC.Date.Day);

            // An end exactly at midnight gives a zero-length second piece from midnight to
            // midnight, and it is still returned.
            if (activity.EndDateUTC.TimeOfDay == new TimeSpan())
            {
                secondActivity.EndDateUTC = new DateTime(secondActivity.EndDateUTC.Date.Year, secondActivity.EndDateUTC.Date.Month, secondActivity.EndDateUTC.Date.Day);
            }
            else
            {
                secondActivity.EndDateUTC = new DateTime(secondActivity.EndDateUTC.Date.Year, secondActivity.EndDateUTC.Date.Month, secondActivity.EndDateUTC.Date.Day).Add(activity.EndDateUTC.TimeOfDay);
            }

            secondActivity.UpdateDuration();

            activityList.Add(secondActivity);

            return activityList;
        }
        #endregion

        #region ActivityHelper

        /// <summary>
        /// Selects the activities overlapping the window from start to end and works on their
        /// DeepCopy results, not on the list's own items. Overlap is strict: an activity ending
        /// exactly at start or starting exactly at end is left out. By mode, only the first and
        /// last copies are then adjusted: FillOrTrimBoth clips them to the window or pads the gap
        /// with an idle block, TrimBoth only clips, FillBoth only pads, and None leaves them as
        /// they are. TrimStart, TrimEnd and any other value return an empty list.
        /// </summary>
        public IList<IValidatableActivity> GetActivitiesForDuration(IList<IValidatableActivity> originalActivities, DateTime start, DateTime end, ValidationOptionDurationTrimMode mode = ValidationOptionDurationTrimMode.TrimBoth)
        {
            var activities = new List<IValidatableActivity>();

            List<IValidatableActivity> copiedActivities = originalActivities.Select(x => x.DeepCopy()).ToList();

            switch (mode)
            {
                // Example: window 06:00 to 06:00 next day, driving 05:00–07:00 and idle
                // 07:00–05:00; the driving is clipped to 06:00–07:00 and an idle 05:00–06:00 is
                // appended, where TrimBoth would only clip.
                case ValidationOptionDurationTrimMode.FillOrTrimBoth:
                    activities.AddRange(copiedActivities.Where(x => x.EndDateUTC > start && x.StartDateUTC < end));

                    if (activities.Any())
                    {
                        IValidatableActivity firstActivity = activities.FirstOrDefault();

                        if (firstActivity.StartDateUTC < start)
                        {
                            firstActivity.StartDateUTC = start;
                            firstActivity.UpdateDuration();
                        }
                        //add idle part
                        else if (firstActivity.StartDateUTC > start)
                        {
                            // The padding copies the first activity and turns it into idle, so
                            // fields other than times and type come from that activity; FillBoth
                            // below builds fresh idle activities instead.
                            IValidatableActivity idleFirst = firstActivity.DeepCopy();
                            idleFirst.StartDateUTC = start;
                            idleFirst.EndDateUTC = firstActivity.StartDateUTC;
                            idleFirst.Type = ActivityType.Idle;
                            idleFirst.UpdateDuration();
                            activities.Insert(0, idleFirst);
                        }

                        IValidatableActivity lastActivity = activities.LastOrDefault();

                        if (lastActivity.EndDateUTC > end)
                        {
                            lastActivity.EndDateUTC = end;
                            lastActivity.UpdateDuration();
                        }
                        //add idle part
                        else if (lastActivity.EndDateUTC < end)
                        {
                            IValidatableActivity idleLast = lastActivity.DeepCopy();
                            idleLast.StartDateUTC = lastActivity.EndDateUTC;
                            idleLast.EndDateUTC = end;
                            idleLast.Type = ActivityType.Idle;
                            idleLast.UpdateDuration();
                            activities.Add(idleLast);
                        }
                    }

                    break;

                case ValidationOptionDurationTrimMode.TrimBoth:
                    activities.AddRange(copiedActivities.Where(x => x.EndDateUTC > start && x.StartDateUTC < end));

                    // The durations of all selected copies are recomputed from their times before
                    // the ends are clipped.
                    foreach (IValidatableActivity activity in activities)
                    {
                        activity.UpdateDuration();
                    }

                    if (activities.Any())
                    {
                        IValidatableActivity firstActivity2 = activities.FirstOrDefault();

                        if (firstActivity2.StartDateUTC < start)
                        {
                            firstActivity2.StartDateUTC = start;
                            firstActivity2.UpdateDuration();
                        }

                        IValidatableActivity lastActivity2 = activities.LastOrDefault();

                        if (lastActivity2.EndDateUTC > end)
                        {
                            lastActivity2.EndDateUTC = end;
                            lastActivity2.UpdateDuration();
                        }
                    }

                    break;

                case ValidationOptionDurationTrimMode.FillBoth:
                    activities.AddRange(copiedActivities.Where(x => x.EndDateUTC > start && x.StartDateUTC < end));

                    if (activities.Any())
                    {
                        IValidatableActivity firstActivity3 = activities.FirstOrDefault();
                        if (firstActivity3.StartDateUTC > start)
                        {
                            var idleBeginning = new ValidatableActivity { StartDateUTC = start, EndDateUTC = firstActivity3.StartDateUTC, Type = ActivityType.Idle };
                            idleBeginning.UpdateDuration();
                            activities.Insert(0, idleBeginning);
                        }

                        IValidatableActivity lastActivity3 = activities.LastOrDefault();
                        if (lastActivity3.EndDateUTC < end)
                        {
                            var idleEnd = new ValidatableActivity { StartDateUTC = lastActivity3.EndDateUTC, EndDateUTC = end, Type = ActivityType.Idle };
                            idleEnd.UpdateDuration();
                            activities.Add(idleEnd);
                        }
                    }

                    break;
                case ValidationOptionDurationTrimMode.None:
                    activities.AddRange(copiedActivities.Where(x => x.EndDateUTC > start && x.StartDateUTC < end));

                    break;
                case ValidationOptionDurationTrimMode.TrimStart:
                    break;
                case ValidationOptionDurationTrimMode.TrimEnd:
                    break;
                default:
                    break;
            }

            return activities;
        }

        /// <summary>
        /// Rounds an idle block down to the break length it qualifies for: MinBreakShort,
        /// MinBreakMedium or MinBreakLong by band, each band running from its threshold up to the
        /// next. A null activity, a block shorter than MinBreakShort, and, when limit is true, a
        /// block at or above MinDailyIdleTimeShort give zero; with limit false such long blocks
        /// give MinBreakLong. The type is not checked. Example with thresholds of 15, 30 and 45
        /// min: a 22 min idle gives 15 min, a 50 min idle 45 min.
        /// </summary>
        public TimeSpan RoundBreak(IValidatableActivity activity, IValidationOption options, bool limit)
        {
            TimeSpan breakTime = new TimeSpan();

            if (activity != null)
            {
                //only add idle parts to long & short periods
                if (activity.Duration >= options.MinBreakShort && activity.Duration < options.MinBreakMedium)
                {
                    breakTime = options.MinBreakShort;
                }
                else if (activity.Duration >= options.MinBreakMedium && activity.Duration < options.MinBreakLong)
                {
                    breakTime = options.MinBreakMedium;
                }
                else if (activity.Duration >= options.MinBreakLong && activity.Duration < options.MinDailyIdleTimeShort)
                {
                    breakTime = options.MinBreakLong;
                }
                else
                {
                    // If break limit is disabled we can allow more then the maximum daily break
                    if (!limit)
                    {
                        if (activity.Duration >= options.MinDailyIdleTimeShort)
                        {
                            breakTime = options.MinBreakLong;
                        }
                    }
                }
            }

            return breakTime;
        }

        /// <summary>
        /// Fuses each run of consecutive same-type activities into its first item: that item's end
        /// becomes the run's last end, its duration is recomputed and the others are removed. The
        /// node only advances when the next type differs, so long runs collapse in one pass. Times
        /// are not checked, so a gap between two same-type items is absorbed. Example: idle
        /// 18:00–22:00 and idle 22:00–05:00 become idle 18:00–05:00 (11 h), which is how
        /// Get24HourPeriod sees one rest block. The list items are edited and the ref argument gets
        /// a new list.
        /// </summary>
        public void MergeActivities(ref IList<IValidatableActivity> activities)
        {
            LinkedList<IValidatableActivity> mergeActivities = new LinkedList<IValidatableActivity>(activities);

            LinkedListNode<IValidatableActivity> node = mergeActivities.First;

            while (node != null)
            {
                if (node.Next != null && node.Value.Type == node.Next.Value.Type)
                {
                    node.Value.EndDateUTC = node.Next.Value.EndDateUTC;
                    node.Value.UpdateDuration();
                    mergeActivities.Remove(node.Next);
                }
                else
                {
                    node = node.Next;
                }
            }

            activities = new List<IValidatableActivity>(mergeActivities);
        }

        /// <summary>
        /// Like MergeActivities, but a non-idle item absorbs any following non-idle item whatever
        /// its type, and any following idle under 15 minutes, keeping its own type. Example:
        /// driving 08:00–10:00, idle 10:00–10:10 and working 10:10–11:00 become driving
        /// 08:00–11:00. An idle item never absorbs anything, and an idle of 15 minutes or more
        /// stops the run. The list items are edited and the ref argument gets a new list.
        /// </summary>
        public void MergeWorkingActivities(ref IList<IValidatableActivity> activities)
        {
            LinkedList<IValidatableActivity> mergeActivities = new LinkedList<IValidatableActivity>(activities);

            LinkedListNode<IValidatableActivity> node = mergeActivities.First;

            while (node != null)
            {
                if (node.Next != null && node.Value.Type != ActivityType.Idle && (node.Next.Value.Type != ActivityType.Idle || node.Next.Value.Duration < new TimeSpan(0, 15, 0)))
                {
                    node.Value.EndDateUTC = node.Next.Value.EndDateUTC;
                    node.Value.UpdateDuration();
                    mergeActivities.Remove(node.Next);
                }
                else
                {
                    LinkedListNode<IValidatableActivity> next = node.Next;

                    if (next != null)
                    {
                        node = next;
                    }
                    else
                    {
                        break;
                    }
                }
            }

            activities = new List<IValidatableActivity>(mergeActivities);
        }

        /// <summary>
        /// Returns DeepCopy results of the activities plus idle fillers, sorted by start. Gaps
        /// between neighbours in the given order are filled with idle blocks. Then each date
        /// returned by getDaysBetweenDates for startTime and endTime on which nothing starts gets a
        /// one-day idle starting at that value. The summed durations are compared with the number
        /// of whole days from startTime's to endTime's date, and a mismatch is only written to
        /// debug output.
        /// </summary>
        public IList<IValidatableActivity> FillWithMissingActivities(IList<IValidatableActivity> activities, DateTime startTime, DateTime endTime)
        {
            List<IValidatableActivity> filledWithMissingActivities = activities.Select(x => x.DeepCopy()).ToList();

            int cnt = 1;
            int count = activities.Count;

            foreach (IValidatableActivity activity in activities)
            {
                // The last activity has no successor and so no gap to fill.
                if (cnt == count) break;

                DateTime nextstart = activities.ElementAt(cnt).StartDateUTC;

                DateTime dayBreakStart = activity.EndDateUTC;

                TimeSpan missingActivityTime = nextstart - dayBreakStart;

                if (missingActivityTime > TimeSpan.Zero)
                {
                    IValidatableActivity missingActivity = new ValidatableActivity();

                    //Check for more then one day missing activity
                    if (missingActivityTime > new TimeSpan(1, 0, 0, 0))
                    {
                        // Example: a gap of 2 days 5 h gives two whole-day idles, then a 5 h idle
                        // for the rest; a gap of exactly 24 h skips this loop and is filled by one
                        // 24 h idle below; a gap of exactly 48 h leaves nothing for the block
                        // below.
                        for (; missingActivityTime >= new TimeSpan(1, 0, 0, 0); missingActivityTime = missingActivityTime.Subtract(new TimeSpan(1, 0, 0, 0)))
                        {
                            missingActivity = new ValidatableActivity { StartDateUTC = dayBreakStart, EndDateUTC = dayBreakStart.AddDays(1), Type = ActivityType.Idle };
                            missingActivity.UpdateDuration();
                            filledWithMissingActivities.Add(missingActivity);

                            dayBreakStart = dayBreakStart.AddDays(1);
                        }
                    }
                    //the missing duration should be between 1-24h
                    if (missingActivityTime != new TimeSpan())
                    {
                        missingActivity = new ValidatableActivity { StartDateUTC = dayBreakStart, EndDateUTC = nextstart, Type = ActivityType.Idle };
                        missingActivity.UpdateDuration();
                        filledWithMissingActivities.Add(missingActivity);
                    }
                }

                cnt++;
            }

            //Fill dataset at the begining and end if there is any hole missing

            List<DateTime> days = startTime.getDaysBetweenDates(endTime);

            foreach (DateTime day in days)
            {
                // Dates are compared by their string form, and only activity starts count, so a
                // date covered by an activity that began the day before still counts as empty.
                if (!filledWithMissingActivities.Any(x => x.StartDateUTC.Date.ToString() == day.Date.ToString()))
                {
                    filledWithMissingActivities.Add(new ValidatableActivity { StartDateUTC = day, EndDateUTC = day.AddDays(1), Type = ActivityType.Idle });

                    filledWithMissingActivities.LastOrDefault().UpdateDuration();
                }
            }

            TimeSpan timeSpan = new TimeSpan(filledWithMissingActivities.Sum(x => x.Duration.Ticks));

            // Example: startTime and endTime on a Monday and a Wednesday at the same time of day
            // give Days = 2, so three whole days (72 h) are expected; endTime's date is counted in
            // full.
            if (new TimeSpan((endTime - startTime).Days + 1, 0, 0, 0) != timeSpan)
            {
                System.Diagnostics.Debug.WriteLine("fehler");
            }

            IList<IValidatableActivity> orderedActivities = filledWithMissingActivities.OrderBy(x => x.StartDateUTC).ToList();

            return orderedActivities;
        }
        #endregion

        #region Copy-Method
        /// <summary>
        /// MergeActivities edits the items it is given, so here it runs on DeepCopy results instead
        /// of the caller's items.
        /// </summary>
        public IList<IValidatableActivity> MergeActivitiesAndCopy(IList<IValidatableActivity> activities)
        {
            IList<IValidatableActivity> clone = activities.Select(x => x.DeepCopy()).ToList();

            MergeActivities(ref clone);

            return clone;
        }

        public IList<IValidatableActivity> MergeWorkingActivitiesAndCopy(IList<IValidatableActivity> activities)
        {
            IList<IValidatableActivity> clone = activities.Select(x => x.DeepCopy()).ToList();

            this.MergeWorkingActivities(ref clone);

            return clone;
        }

        /// <summary>
        /// Same pattern for FillWithBreaks, which inserts into the list it is given: the fillers go
        /// into a new list of DeepCopy results.
        /// </summary>
        public IList<IValidatableActivity> FillWithBreaksAndCopy(IList<IValidatableActivity> activities, DateTime start, DateTime end, bool breakDays)
        {
            List<IValidatableActivity> clone = activities.Select(x => x.DeepCopy()).ToList();

            this.FillWithBreaks(clone, start, end, breakDays);

            return clone;
        }

        /// <summary>
        /// Pads the given list in place with idle blocks from start up to the first activity and
        /// from the last activity up to end; nothing is added on a side where start is not before
        /// the first activity or end not after the last. With breakDays each filler is split by
        /// SplitActivityIntoDays into one piece per date. An empty list receives a single idle from
        /// start to end, split the same way. The list must accept Insert and Add.
        /// </summary>
        public void FillWithBreaks(IList<IValidatableActivity> activities, DateTime start, DateTime end, bool breakDays)
        {
            TimeSpan endOfDay = new TimeSpan(24, 0, 0);

            if (activities.Any())
            {
                IValidatableActivity firstActivity = activities.FirstOrDefault();

                if (firstActivity != null)
                {
                    if (start < firstActivity.StartDateUTC)
                    {
                        // The filler copies the first activity and turns it into idle, so fields
                        // other than times and type come from that activity.
                        IValidatableActivity firstBreakPart = firstActivity.DeepCopy();
                        firstBreakPart.StartDateUTC = start;
                        firstBreakPart.EndDateUTC = firstActivity.StartDateUTC;
                        firstBreakPart.Type = ActivityType.Idle;
                        firstBreakPart.UpdateDuration();

                        if (breakDays)
                        {
                            IList<IValidatableActivity> firstBreakParts = this.SplitActivityIntoDays(firstBreakPart, endOfDay);
                            // InsertRange keeps the pieces in their own order at the front.
                            this.InsertRange(activities, 0, firstBreakParts);
                        }
                        else
                        {
                            activities.Insert(0, firstBreakPart);
                        }
                    }
                }

                IValidatableActivity lastActivity = activities.LastOrDefault();

                if (lastActivity != null)
                {
                    if (lastActivity.EndDateUTC < end)
                    {
                        IValidatableActivity lastBreakPart = lastActivity.DeepCopy();
                        lastBreakPart.StartDateUTC = lastActivity.EndDateUTC;
                        lastBreakPart.EndDateUTC = end;
                        lastBreakPart.Type = ActivityType.Idle;
                        lastBreakPart.UpdateDuration();

                        if (breakDays)
                        {
                            IList<IValidatableActivity> lastBreakParts = this.SplitActivityIntoDays(lastBreakPart, endOfDay);
                            this.AddRange(activities, lastBreakParts);

                            var last = activities.LastOrDefault();
                            // A trailing zero-length piece, if present, is dropped.
                            if (last != null && last.Duration == new TimeSpan())
                            {
                                activities.Remove(last);
                            }
                        }
                        else
                        {
                            activities.Add(lastBreakPart);
                        }
                    }
                }
            }
            else
            {
                var brk = new ValidatableActivity { StartDateUTC = start, EndDateUTC = end, Type = ActivityType.Idle };
                if (breakDays)
                {
                    IList<IValidatableActivity> breakParts = this.SplitActivityIntoDays(brk, endOfDay);
                    this.AddRange(activities, breakParts);

                    var last = activities.LastOrDefault();
                    if (last != null && last.Duration == new TimeSpan())
                    {
                        activities.Remove(last);
                    }
                }
                else
                {
                    activities.Add(brk);
                }
            }
        }

        /// <summary>
        /// Inserting from the last item backwards at one index leaves them in their original order:
        /// [a, b] at 0 goes in as b, then a, giving a, b, then the old items.
        /// </summary>
        private void InsertRange<T>(IList<T> items, int index, IList<T> itemsToAdd)
        {
            for (int i = itemsToAdd.Count - 1; i >= 0; i--)
            {
                items.Insert(index, itemsToAdd[i]);
            }
        }

        /// <summary>
        /// IList has no AddRange, so items are appended one by one.
        /// </summary>
        private void AddRange<T>(IList<T> items, IList<T> itemsToAdd)
        {
            foreach (T item in itemsToAdd)
            {
                items.Add(item);
            }
        }

        /// <summary>
        /// Recursively cuts an activity at its start date plus endOfDay until a piece starts and
        /// ends on one date, one recursion level per date crossed. Example with endOfDay 24 h:
        /// 22:00 on one date to 03:00 two dates later gives 22:00–24:00, a full 00:00–24:00 day and
        /// 00:00–03:00. A final piece of zero length, as when the end is exactly at midnight, is
        /// dropped, and a same-date input of zero length yields an empty list. A same-date input
        /// with positive length is returned as the original object.
        /// </summary>
        private IList<IValidatableActivity> SplitActivityIntoDays(IValidatableActivity activity, TimeSpan endOfDay)
        {
            List<IValidatableActivity> activityList = new List<IValidatableActivity>();

            if (activity.StartDateUTC.Date != activity.EndDateUTC.Date)
            {
                IValidatableActivity firstActivity = activity.DeepCopy();

                firstActivity.StartDateUTC = activity.StartDateUTC;

                firstActivity.EndDateUTC = activity.StartDateUTC.Date.AddTicks(endOfDay.Ticks);

                firstActivity.UpdateDuration();

                activityList.Add(firstActivity);

                IValidatableActivity secondActivity = activity.DeepCopy();

                secondActivity.StartDateUTC = firstActivity.EndDateUTC;

                secondActivity.EndDateUTC = activity.EndDateUTC;

                secondActivity.UpdateDuration();

                activityList.AddRange(this.SplitActivityIntoDays(secondActivity, endOfDay));
            }
            else
            {
                if (activity.Duration > TimeSpan.Zero)
                {
                    activityList.Add(activity);
                }
            }

            return activityList;
        }

        /// <summary>
        /// Cuts at most once: if the dates differ, the first piece runs from start to timeToEnd on
        /// the date after the start date, and the second from there to the original end. Example:
        /// 22:00 to 09:00 next day with timeToEnd 06:00 gives 22:00–06:00 and 06:00–09:00.
        /// Same-date input comes back as the original object in a one-item list.
        /// </summary>
        public IList<IValidatableActivity> SplitActivityAfterTimeSpan(IValidatableActivity activity, TimeSpan timeToEnd)
        {
            List<IValidatableActivity> activityList = new List<IValidatableActivity>();

            if (activity.StartDateUTC.Date != activity.EndDateUTC.Date)
            {
                IValidatableActivity firstActivity = activity.DeepCopy();

                firstActivity.StartDateUTC = activity.StartDateUTC;

                firstActivity.EndDateUTC = activity.StartDateUTC.Date.AddDays(1).AddTicks(timeToEnd.Ticks);

                firstActivity.UpdateDuration();

                activityList.Add(firstActivity);

                IValidatableActivity secondActivity = activity.DeepCopy();

                secondActivity.StartDateUTC = firstActivity.EndDateUTC;

                secondActivity.EndDateUTC = activity.EndDateUTC;

                secondActivity.UpdateDuration();

                activityList.Add(secondActivity);
            }
            else
            {
                activityList.Add(activity);
            }

            return activityList;
        }

        #endregion

        /// <summary>
        /// Keeps working, driving and other activities plus idle shorter than breakThreshold; any
        /// other type is left out, unlike in GetWorkTime, which keeps every non-idle type and uses
        /// a fixed 15-minute threshold.
        /// </summary>
        public IList<IValidatableActivity> GetWorkActivities(IList<IValidatableActivity> activities, TimeSpan breakThreshold)
        {
            return activities.Where(x => x.Type == ActivityType.Working || x.Type == ActivityType.Driving || x.Type == ActivityType.Other ||
                    (x.Type == ActivityType.Idle && x.Duration < breakThreshold)).ToList();
        }

        /// <summary>
        /// Uses options.MinBreakShort as the threshold, so an idle shorter than the lowest break
        /// band in RoundBreak counts as work.
        /// </summary>
        public IList<IValidatableActivity> GetWorkActivities(IList<IValidatableActivity> activities,
            IValidationOption options)
        {
            return this.GetWorkActivities(activities, options.MinBreakShort);
        }

    }
}
