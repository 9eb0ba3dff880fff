/*
 * Names the validation rule a result refers to; Undefined aliases None.
 */
namespace TachiFox3.Common.Light.Models.Validation
{
    public enum ValidationRule
    {
        None = 0,
        Undefined = None,

        /// <summary>
        /// Takes the implicit next value after Undefined (0), so BasicValidator is 1 and each
        /// following rule adds one.
        /// </summary>
        BasicValidator,
        DailyIdleTime,
        DailySteeringTime,
        DailySteeringTimeMax,
        DailySteeringTimeTwiceMax,
        WeeklySteeringTimeMax,
        Weekly2SteeringTimeMax,
        Weekly26SteeringTimeMax,
        WeeklyWorkingTimeMax,
        DailySteeringIdleTimeMin,
        DailyWorkingIdleTimeMin,
        DailyWorkingSplitIdleTimeMin,
        DailyWorkingRest,
        DailyDrivingRest,
        ShortDailyIdlePeriodMin,
        DailyIdlePeriodMin
    }
}
