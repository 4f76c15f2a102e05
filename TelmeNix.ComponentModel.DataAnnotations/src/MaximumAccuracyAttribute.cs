using System;
using System.ComponentModel.DataAnnotations;
using System.Text.RegularExpressions;

namespace TelmeNix.ComponentModel.DataAnnotations
{
    /// <summary>
    /// Validation attribute that asserts a value has an accuracy of n digits.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class MaximumAccuracyAttribute : DataTypeAttribute
    {
        /// <summary>
        /// Gets the accuracy defined by the attribute.
        /// </summary>
        public Int32 Accuracy { get; private set; }

        /// <summary>
        /// Creates a new instance of the <see cref="MaximumAccuracyAttribute"/>.
        /// </summary>
        /// <param name="accuracy">Specifies the accuracy.</param>
        public MaximumAccuracyAttribute(Int32 accuracy)
            : base(DataType.Custom, ValidationResources.ErrorMaximumAccuracy)
        {
            // The fallback is 1, so a non-positive argument allows only a single digit.
            Accuracy = 1;

            /* only change defaults when the incoming values are
               representing a valid state */
            if (accuracy > 0)
            {
                Accuracy = accuracy;
            }
        }

        /// <summary>
        /// Formats the error message.
        /// </summary>
        /// <param name="name">The name used in the message.</param>
        /// <returns>The formatted error message.</returns>
        public override string FormatErrorMessage(string name)
        {
            return this.FormatErrorMessage(this.Accuracy.ToString(), name);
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
                Decimal dec = new Decimal();

                // Parsing uses the current culture. Input that does not parse fails the check.
                valid = (valid || Decimal.TryParse(value.ToString(), out dec));
                // Every non-digit character is stripped, including the sign and the separator, and
                // the remaining digits are counted. For "-12.50" the count is 4, so the trailing
                // zero kept by decimal counts too.
                valid = (valid && !(Regex.Replace(dec.ToString(), @"\D", String.Empty).Length > Accuracy));
            }

            return valid;
        }
    }
}
