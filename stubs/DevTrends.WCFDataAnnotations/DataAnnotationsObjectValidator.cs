// Stand-in for the DevTrends.WCFDataAnnotations package, which no registry serves: only the member
// that TelmeNix.ComponentModel.DataAnnotations calls, over the framework's own Validator.
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace DevTrends.WCFDataAnnotations
{
    public class DataAnnotationsObjectValidator
    {
        public IEnumerable<ValidationResult> Validate(object operand)
        {
            var results = new List<ValidationResult>();
            Validator.TryValidateObject(operand, new ValidationContext(operand, null, null), results, true);
            return results;
        }
    }
}
