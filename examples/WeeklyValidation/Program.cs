using System;
using System.Collections.Generic;
using TachiFox3.Common.Light.Models;
using TachiFox3.Common.Light.Models.Validation;
using TachiFox3.Validation.Services;

namespace WeeklyValidation
{
    /// <summary>
    /// Validates one week of a driver's activities (Monday with 11 h of driving) and prints each rule's result.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            var helper = new ActivityValidationHelperService();
            var rules = new ValidationRuleValidatorService(helper);
            var service = new ActivityValidationService(rules, helper);

            var monday = new DateTime(2026, 11, 30);
            var week = new List<IValidatableActivity>();

            // Monday: 11 h of driving, two 45 min breaks. Tuesday to Friday: 8 h of driving and 1 h 15 of other work.
            AddDay(week, monday, (6, ActivityType.Idle), (4, ActivityType.Driving), (0.75, ActivityType.Break),
                (4, ActivityType.Driving), (0.75, ActivityType.Break), (3, ActivityType.Driving), (5.5, ActivityType.Idle));
            for (var day = monday.AddDays(1); day < monday.AddDays(5); day = day.AddDays(1))
            {
                AddDay(week, day, (6, ActivityType.Idle), (4, ActivityType.Driving), (0.75, ActivityType.Break),
                    (4, ActivityType.Driving), (1.25, ActivityType.Working), (8, ActivityType.Idle));
            }
            // Saturday and Sunday: rest; then the following Monday.
            AddDay(week, monday.AddDays(5), (48, ActivityType.Idle));
            var followingDays = new List<IValidatableActivity>();
            AddDay(followingDays, monday.AddDays(7), (24, ActivityType.Idle));

            foreach (var result in service.ValidateWeeklyActivities(week, followingDays, null))
            {
                Console.WriteLine("{0} {1} {2:yyyy-MM-dd HH:mm} {3}", result.Rule, result.State, result.Date, result.Remark);
            }
        }

        private static void AddDay(IList<IValidatableActivity> activities, DateTime start, params (double Hours, ActivityType Type)[] plan)
        {
            foreach (var step in plan)
            {
                var activity = new ValidatableActivity { StartDateUTC = start, EndDateUTC = start.AddHours(step.Hours), Type = step.Type };
                activity.UpdateDuration();
                activities.Add(activity);
                start = activity.EndDateUTC;
            }
        }
    }
}
