using System;
using System.ComponentModel.DataAnnotations;

namespace TelmeNix.ComponentModel.DataAnnotations
{
    /// <summary>
    /// Validation attribute that checks if a value is greater than a limit.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class GreaterThanAttribute : DataTypeAttribute
    {
        /// <summary>
        /// Gets the limit defined by the attribute.
        /// </summary>
        public Decimal Limit { get; private set; }

        /// <summary>
        /// Creates a new instance of the <see cref="GreaterThanAttribute"/>.
        /// </summary>
        /// <param name="limit">Specifies the integer limit.</param>
        public GreaterThanAttribute(Int32 limit)
            : this(Convert.ToDouble(limit))
        { }

        /// <summary>
        /// Creates a new instance of the <see cref="GreaterThanAttribute"/>.
        /// </summary>
        /// <param name="limit">Specifies the floating point limit.</param>
        public GreaterThanAttribute(Double limit)
            : base(DataType.Custom, ValidationResources.ErrorGreaterThan)
        {
            // Int and double limits both end up as decimal. Convert.ToDecimal throws
            // OverflowException for a double outside the decimal range, which surfaces when the
            // attribute is read.
            Limit = Convert.ToDecimal(limit);
        }

        /// <summary>
        /// Formats the error message.
        /// </summary>
        /// <param name="name">The name used in the message.</param>
        /// <returns>The formatted error message.</returns>
        public override string FormatErrorMessage(string name)
        {
            return this.FormatErrorMessage(this.Limit.ToString(), name);
        }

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
                
                // A value that cannot be parsed as a decimal fails the check, because valid stays
                // false and the comparison is skipped.
                valid = (valid || Decimal.TryParse(value.ToString(), out result));
                // This is a strict comparison: with a Limit of 0, the value 0 fails and 0.0001
                // passes.
                valid = (valid && result > Limit);
            }

            return valid;
        }
    }
}
