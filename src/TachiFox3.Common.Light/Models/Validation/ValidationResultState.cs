namespace TachiFox3.Common.Light.Models.Validation
{
    /// <summary>
    /// The result of a rule. The code names each state in several words: the aliases share one value.
    /// </summary>
    public enum ValidationResultState
    {
        Valid = 0,
        Ok = Valid,

        Invalid = 1,
        Failed = Invalid,
        Error = Invalid
    }
}
