using TachiFox3.Common.Light.Models.Validation;
using TachiFox3.Validation.ActivityValidation.Options;

namespace TachiFox3.Validation.ActivityValidation.Validators.Extended
{
    /// <summary>
    /// Napi munkaidő 2 - 9 óra
    /// </summary>
    public partial class DailyWorkingTimeBigger2x9Validator : BaseValidator<DailyWorkingTimeBigger2x9Validator>
    {
        /// <summary>
        /// Validátort itt példányosítjuk és itt adjuk át a hívó kódnak.
        /// </summary>
        public DailyWorkingTimeBigger2x9Validator()
        {
        }
    }
}
