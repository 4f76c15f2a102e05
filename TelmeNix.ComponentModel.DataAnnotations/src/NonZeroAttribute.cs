using System;
using System.ComponentModel.DataAnnotations;

namespace TelmeNix.ComponentModel.DataAnnotations
{
    /// <summary>
    /// Validation attribute that checks if a value is not equal to zero.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class NonZeroAttribute : DataTypeAttribute
    {
        /// <summary>
        /// Creates a new instance of the <see cref="NonZeroAttribute"/>.
        /// </summary>
        public NonZeroAttribute()
            : base(DataType.Custom, ValidationResources.ErrorNonZero)
        { }

        /// <summary>
        /// Determines whether the specified value is valid.
        /// </summary>
        /// <param name="value">The object to validate.</param>
        /// <returns>true if the current object is valid; otherwise, false.</returns>
        public override bool IsValid(Object value)
        {
            // Null passes; only values that are present are checked.
            Boolean valid = (value == null);

            if (valid == false)
            {
                Decimal result = new Decimal();

                // Values that do not parse fail the check, so text that is not a number counts as
                // invalid rather than as zero.
                valid = (valid || Decimal.TryParse(value.ToString(), out result));
                // Decimal equality ignores scale, so "0.00" also counts as zero.
                valid = (valid && result != Decimal.Zero);
            }

            return valid;
        }
    }
}
