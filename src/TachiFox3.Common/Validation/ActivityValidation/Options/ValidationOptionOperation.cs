/*
 * Picks whether durations are checked as a running Sum or each Single activity on its own.
 */
namespace TachiFox3.Validation.ActivityValidation.Options
{
    public enum ValidationOptionOperation
    {
        None = 0,
        Sum = 1,
        Single = 2
    }
}
