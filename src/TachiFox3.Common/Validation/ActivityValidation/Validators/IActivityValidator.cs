/*
 * Contract for running a validation over an activity list with given options and getting back the
 * list of results.
 */
using System.Collections.Generic;
using TachiFox3.Common.Light.Extensions;
using TachiFox3.Common.Light.Models;
using TachiFox3.Common.Light.Models.Validation;
using TachiFox3.Validation.ActivityValidation.Options;

namespace TachiFox3.Validation.ActivityValidation.Validators
{
    public interface IActivityValidator
    {
        IList<IValidationResult> Execute(
            IList<IValidatableActivity> list,
            IValidationOption options);
    }
}
