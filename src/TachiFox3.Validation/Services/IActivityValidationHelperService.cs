using System;
using System.Collections.Generic;
using TachiFox3.Common.Light.Models.Validation;
using TachiFox3.Validation.ActivityValidation.Options;
using TachiFox3.Validation.ActivityValidation.Periods;

namespace TachiFox3.Validation.Services
{
    /// <summary>
    /// Service containing helper methods used in validation.
    /// </summary>
    public interface IActivityValidationHelperService
    {

        /// <summary>
        /// Returns a period that contains the first and last activity of the activity list.
        /// Throws ArgumentException if the activity list is empty.
        /// </summary>
        IPeriod GetCalendarDay(IList<IValidatableActivity> activities);
        /// <summary>
        /// Returns a list of periors containing all full days of the activity list.
        /// Throws ArgumentException if the activity list is empty.
        /// </summary>
        IList<IPeriod> GetCalendarDays(IList<IValidatableActivity> activities);

        /// <summary>
        /// Returns a period that contains the first and last activity of the activity list.
        /// Throws ArgumentException if the activity list is empty.
        /// </summary>
        IPeriod Get24HourPeriod(IList<IValidatableActivity> activities, bool cutLastBreak);

        /// <summary>
        /// Returns a list of periers containing all full days of the activity list.
        /// Throws ArgumentException if the activity list is empty.
        /// </summary>
        IList<IPeriod> Get24HourPeriods(IList<IValidatableActivity> activities, bool cutLastBreak);

        /// <summary>
        /// Returns a list of minimum two breaks between the days, no break longer than one day and no break longer than 9 hours.
        /// </summary>
        IPeriod GetDailyIdlePeriod(IList<IValidatableActivity> activities);
        /// <summary>
        /// Returns a list of minimum two breaks between the days, no break longer than one day and no break longer than 9 hours.
        /// </summary>
        IList<IPeriod> GetDailyIdlePeriods(IList<IValidatableActivity> activities);

        /// <summary>
        /// Returns a period of one calendar week with first and last activities of it.
        /// Throws ArgumentException if the activity list is empty.
        /// </summary>
        IPeriod GetCalendarWeek(IList<IValidatableActivity> activities, DateTime? start, DateTime? end);

        /// <summary>
        /// Returns a list, so callers must handle zero, one or several weekly idle periods from a
        /// single activity list.
        /// </summary>
        IList<IPeriod> GetWeeklyIdlePeriods(IList<IValidatableActivity> activities);

        /// <summary>
        /// Returns activities rather than a duration, so callers total or inspect the returned
        /// items themselves.
        /// </summary>
        IList<IValidatableActivity> GetWorkTime(IList<IValidatableActivity> activities);

        /// <summary>
        /// The week boundary comes from lastDayOfWeek, which the caller chooses, rather than from
        /// the activity list.
        /// </summary>
        bool WorkedOnSunday(IList<IValidatableActivity> activities, DateTime lastDayOfWeek);

        /// <summary>
        /// Splits an activity into two at the end of the day if it crosses it.
        /// </summary>
        IList<IValidatableActivity> SplitActivity(IValidatableActivity activity, TimeSpan endOfDay);
        /// <summary>
        /// Splits an activity after given time span.
        /// </summary>
        IList<IValidatableActivity> SplitActivityAfterTimeSpan(IValidatableActivity activity, TimeSpan endOfDay);

        /// <summary>
        /// The window is given by start and end, and mode is a separate argument, so the same
        /// window can yield different lists for different modes.
        /// </summary>
        IList<IValidatableActivity> GetActivitiesForDuration(IList<IValidatableActivity> activities, DateTime start, DateTime end, ValidationOptionDurationTrimMode mode);

        /// <summary>
        /// Unlike FillWithBreaks, this returns a list and takes no breakDays flag.
        /// </summary>
        IList<IValidatableActivity> FillWithMissingActivities(IList<IValidatableActivity> activities, DateTime start, DateTime end);

        /// <summary>
        /// The result depends on the activity, the options and the caller's limit flag, so the same
        /// activity may round differently with limit set or not.
        /// </summary>
        TimeSpan RoundBreak(IValidatableActivity activity, IValidationOption options, bool limit);

        #region ActivityCombining

        /// <summary>
        /// Merges activities with each other that are direct successors of each other and have the same break type.
        /// </summary>
        void MergeActivities(ref IList<IValidatableActivity> activities);

        /// <summary>
        /// Merges working time activities with each other directly successor of each other.
        /// </summary>
        void MergeWorkingActivities(ref IList<IValidatableActivity> activities);

        /// <summary>
        /// Merges activities with each other that are direct successors of each other and have the same break type.
        /// </summary>
        IList<IValidatableActivity> MergeActivitiesAndCopy(IList<IValidatableActivity> activities);

        /// <summary>
        /// Merges working time activities with each other directly successor of each other.
        /// </summary>
        IList<IValidatableActivity> MergeWorkingActivitiesAndCopy(IList<IValidatableActivity> activities);

        #endregion

        #region BreakFilling

        /// <summary>
        /// Fills a list of activities with breaks so that the whole given duration is covered with activities.
        /// Modifies the provided reference list.
        /// </summary>
        void FillWithBreaks(IList<IValidatableActivity> activities, DateTime start, DateTime end, bool breakDays);

        /// <summary>
        /// Fills a list of activities with breaks so that the whole given duration is covered with activities.
        /// Returns a copy of the modified list.
        /// </summary>
        IList<IValidatableActivity> FillWithBreaksAndCopy(IList<IValidatableActivity> activities, DateTime start, DateTime end, bool breakDays);

        #endregion

        /// <summary>
        /// This overload takes the break threshold directly, for callers that have a TimeSpan but
        /// no options object.
        /// </summary>
        IList<IValidatableActivity> GetWorkActivities(IList<IValidatableActivity> activities, TimeSpan breakThreshold);

        /// <summary>
        /// This overload takes the full options instead of a bare threshold.
        /// </summary>
        IList<IValidatableActivity> GetWorkActivities(IList<IValidatableActivity> activities, IValidationOption options);
    }
}
