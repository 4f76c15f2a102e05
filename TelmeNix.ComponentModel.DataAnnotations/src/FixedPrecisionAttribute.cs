using System;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Text.RegularExpressions;

namespace TelmeNix.ComponentModel.DataAnnotations
{
    /// <summary>
    /// Validation attribute that asserts a value has a fixed digit precision of n
    /// regardless of value before the dot.
    /// i.e. 3 -> the value has to have 3 digits in the fraction
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class FixedPrecisionAttribute : DataTypeAttribute
    {
        /// <summary>
        /// Pattern used to validate the fraction digits; {0} is replaced by the precision.
        /// </summary>
        private const string FormatValidationRegex = @"^-?\d+\.(\d{{{0}}})0*?$";

        /// <summary>
        /// Gets the precision defined by the attribute.
        /// </summary>
        public Int32 Precision { get; private set; }

        /// <summary>
        /// Creates a new instance of the <see cref="FixedPrecisionAttribute"/>.
        /// </summary>
        /// <param name="precision">Specifies the precision.</param>
        public FixedPrecisionAttribute(Int32 precision)
            : base(DataType.Custom, ValidationResources.ErrorFixedPrecision)
        {
            // Zero is the fallback. With precision 0 the pattern requires a dot followed only by
            // zeros, so any value whose invariant text has no dot fails.
            Precision = 0;

            /* only change defaults when the incoming values are
               representing a valid state */
            if (precision > 0)
            {
                Precision = precision;
            }
        }

        /// <summary>
        /// Formats the error message.
        /// </summary>
        /// <param name="name">The name used in the message.</param>
        /// <returns>The formatted error message.</returns>
        public override string FormatErrorMessage(string name)
        {
            return this.FormatErrorMessage(this.Precision.ToString(), name);
        }

        /// <summary>
        /// Determines whether the specified value is valid.
        /// </summary>
        /// <param name="value">The object to validate.</param>
        /// <returns>true if the current object is valid; otherwise, false.</returns>
        public override bool IsValid(Object value)
        {
            // A null value is valid; presence is left to a required rule.
            Boolean valid = (value == null);

            if (valid == false)
            {
                Decimal decValue = new Decimal();

                // Parsing uses the current culture. Input that does not parse leaves valid false,
                // so non-numeric input is rejected and never treated as absent.
                valid = (valid || Decimal.TryParse(value.ToString().Trim(), out decValue));
                // Decimal keeps trailing zeros, so 1.50m is written "1.50". With Precision 2,
                // "1.50" and "1.500" match, "1.5" fails, and a whole number such as "3" fails
                // because the dot is required.
                valid = (valid && Regex.IsMatch(decValue.ToString(CultureInfo.InvariantCulture), String.Format(FormatValidationRegex, this.Precision)));
            }

            return valid;
        }
    }
}
