using TachiFox3.Common.Light.Models;
using TachiFox3.Common.Light.Models.Validation;
using TachiFox3.Validation.ActivityValidation.Options;
using TachiFox3.Validation.ActivityValidation.Validators.Basic;

namespace TachiFox3.Validation.ActivityValidation.Validators.Extended
{
    /// <summary>
    /// Napi vezetési idő 9 óra.
    /// </summary>
    public partial class DailySteeringTimeValidator : BaseValidator<DailySteeringTimeValidator>
    {
        /// <summary>
        /// Validátort itt példányosítjuk és itt adjuk át a hívó kódnak.
        /// </summary>
        public DailySteeringTimeValidator()
        {
        }

    }
}
