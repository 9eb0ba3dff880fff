/*
 * Mutable counterpart of IValidationResult; its setters let a validator fill each field after
 * construction.
 */
using System;

namespace TachiFox3.Common.Light.Models.Validation
{
    public class ValidationResult : IValidationResult
    {
        public ValidationRule Rule { get; set; }
        public ValidationResultState State { get; set; }
        public DateTime Date { get; set; }
        public string Remark { get; set; }
    }
}
