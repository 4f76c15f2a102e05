using System;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Text.RegularExpressions;

namespace TelmeNix.ComponentModel.DataAnnotations
{
    /// <summary>
    /// Validation attribute to indicate that a property field or parameter has a maximum precision of 
    /// n digits in the fraction. 
    /// i.e. maximum 3 digits after the dot.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class MaximumPrecisionAttribute : DataTypeAttribute
    {
        /// <summary>
        /// Pattern used to validate the fraction digits; {0} is replaced by the precision.
        /// </summary>
        private const String FormatValidationRegex = @"^-?\d+(\.(\d{{1,{0}}})0*)?$";

        /// <summary>
        /// Gets the precision defined by the attribute.
        /// </summary>
        public Int32 Precision { get; private set; }

        /// <summary>
        /// Creates a new instance of the <see cref="MaximumPrecisionAttribute"/>.
        /// </summary>
        /// <param name="precision">Specifies the precision.</param>
        public MaximumPrecisionAttribute(Int32 precision)
            : base(DataType.Custom, ValidationResources.ErrorMaximumPrecision)
        {
            // The fallback is 1, so a non-positive argument allows one fraction digit.
            Precision = 1;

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
            Boolean valid = (value == null);

            if (valid == false)
            {
                Decimal decValue = new Decimal();

                // Surrounding whitespace is trimmed before parsing with the current culture. Input
                // that does not parse fails the check.
                valid = (valid || Decimal.TryParse(value.ToString().Trim(), out decValue));
                // The fraction is optional, and trailing zeros after 1 to Precision digits are
                // allowed. With Precision 2, "3", "1.25" and "1.2500" pass, while "1.255" fails.
                valid = (valid && Regex.IsMatch(decValue.ToString(CultureInfo.InvariantCulture), String.Format(FormatValidationRegex, this.Precision)));
            }

            return valid;
        }
    }
}
