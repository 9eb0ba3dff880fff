namespace TachiFox3.Common.Light.Models
{
    /// <summary>
    /// The tachograph activities. The code names each activity in several words: the aliases share one value.
    /// </summary>
    public enum ActivityType
    {
        None = 0,

        Break = 1,
        Idle = Break,
        Resting = Break,

        Available = 2,

        Working = 3,
        Other = Working,

        Driving = 4,
        Steering = Driving,
        Driver_1 = Driving,

        Driver_2 = 5
    }
}
