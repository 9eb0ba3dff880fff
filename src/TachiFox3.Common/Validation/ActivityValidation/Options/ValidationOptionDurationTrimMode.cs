/*
 * Lists ways to trim or fill a duration at its start, its end or both, or None.
 */
namespace TachiFox3.Validation.ActivityValidation.Options
{
    public enum ValidationOptionDurationTrimMode
    {
        FillOrTrimBoth = 0,
        TrimBoth,
        TrimStart,
        TrimEnd,
        FillBoth,
        FillStart,
        FillEnd,
        None
    }
}
