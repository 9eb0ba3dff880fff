/*
 * Names how a measured duration is compared with a limit; every value except None carries its
 * operator symbol in a Description attribute that code can read to display the comparison.
 */
using System.ComponentModel;

namespace TachiFox3.Validation.ActivityValidation.Options
{
    public enum ValidationOptionComparison
    {
        None = 0,

        [Description("<")]
        LessThan = 1,

        [Description("<=")]
        LessThanOrEqualTo = 2,

        [Description(">")]
        GreaterThan = 3,

        [Description(">=")]
        GreaterThanOrEqualTo = 4,

        [Description("==")]
        EqualTo = 5,

        [Description("!=")]
        NotEqualTo = 6
    }
}
