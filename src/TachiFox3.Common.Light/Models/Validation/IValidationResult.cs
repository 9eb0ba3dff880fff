/*
 * Read-only outcome of one rule: the rule, its state, a date and remark.
 */
using System;

namespace TachiFox3.Common.Light.Models.Validation
{
    public interface IValidationResult
    {
        ValidationRule Rule { get; }
        ValidationResultState State { get; }
        DateTime Date { get; }
        string Remark { get; }
    }
}
