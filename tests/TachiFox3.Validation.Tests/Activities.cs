/*
 * Turns compact text plans into chained activity lists for the tests, and renders activities and
 * results as the strings the tests compare against. Day parses a plan step by step. Week calls Day
 * once for each of seven days, each day starting at its own midnight. Activity builds every single
 * item. At and Monday fix the week that all expected dates refer to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TachiFox3.Common.Light.Models;
using TachiFox3.Common.Light.Models.Validation;

namespace TachiFox3.Validation.Tests
{
    /// <summary>
    /// Builds activity lists from plans such as "R6 D4 R0:45": rest 6 h, driving 4 h, rest 45 min
    /// (R rest, D driving, W work, A available, S second driver).
    /// </summary>
    internal static class Activities
    {
        public static readonly DateTime Monday = new DateTime(2026, 11, 30);

        public const string WorkDay = "R6 D4 R0:45 D4 W1:15 R8";
        public const string NineAndAHalfHours = "R6 D4 R0:45 D4 R0:45 D1:30 R7";
        public const string TenHours = "R6 D4 R0:45 D4 R0:45 D2 R6:30";
        public const string ElevenHours = "R6 D4 R0:45 D4 R0:45 D3 R5:30";

        public static List<IValidatableActivity> Day(DateTime start, string plan)
        {
            var activities = new List<IValidatableActivity>();
            foreach (var step in plan.Split(' '))
            {
                // Substring(1) drops the type letter, so "R0:45" gives hours 0 and minutes 45,
                // while "R6" gives only 6 and its minutes are read as 0. Hours above 23, such as
                // R48 or R160, are accepted by the TimeSpan constructor.
                var time = step.Substring(1).Split(':').Select(int.Parse).ToArray();
                // Any letter other than D, W, A or S, including R, falls through to Break.
                var type = step[0] == 'D' ? ActivityType.Driving : step[0] == 'W' ? ActivityType.Working
                    : step[0] == 'A' ? ActivityType.Available : step[0] == 'S' ? ActivityType.Driver_2 : ActivityType.Break;
                var activity = Activity(start, new TimeSpan(time[0], time.Length > 1 ? time[1] : 0, 0), type);
                activities.Add(activity);
                // Each step starts where the previous one ended, so a plan never has gaps inside
                // it.
                start = activity.EndDateUTC;
            }
            return activities;
        }

        /// <summary>
        /// Seven days from the given Monday: the plans given, then work days to Friday and rest at the weekend.
        /// </summary>
        public static List<IValidatableActivity> Week(DateTime monday, params string[] days)
        {
            var activities = new List<IValidatableActivity>();
            for (var i = 0; i < 7; i++)
            {
                // Each day starts at monday.AddDays(i) whatever the previous day did, so a plan
                // that does not add up to 24 h leaves a gap or an overlap. Plans after the seventh
                // are ignored.
                activities.AddRange(Day(monday.AddDays(i), i < days.Length ? days[i] : i < 5 ? WorkDay : "R24"));
            }
            return activities;
        }

        public static IValidatableActivity Activity(DateTime start, TimeSpan duration, ActivityType type)
        {
            var activity = new ValidatableActivity { StartDateUTC = start, EndDateUTC = start + duration, Type = type };
            activity.UpdateDuration();
            return activity;
        }

        public static DateTime At(int day, int hour, int minute = 0)
        {
            return Monday.AddDays(day).AddHours(hour).AddMinutes(minute);
        }

        public static string Describe(IEnumerable<IValidatableActivity> activities)
        {
            return string.Join("; ", activities.Select(x => $"{x.Type} {x.StartDateUTC:ddd HH:mm}-{x.EndDateUTC:ddd HH:mm} {x.Duration.TotalHours}h"));
        }

        public static string Describe(IEnumerable<IValidationResult> results)
        {
            // Valid results print no date, so expectations only pin dates for failures.
            return string.Join("; ", results.Select(x => x.State == ValidationResultState.Valid ? $"{x.Rule} Valid" : $"{x.Rule} Invalid {x.Date:MM-dd HH:mm}"));
        }
    }
}
