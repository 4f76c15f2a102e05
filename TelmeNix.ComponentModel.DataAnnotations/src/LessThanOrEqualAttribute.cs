using System;
using System.ComponentModel.DataAnnotations;

namespace TelmeNix.ComponentModel.DataAnnotations
{
    /// <summary>
    /// Validation attribute that checks if a value is less than or equal to a limit.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class LessThanOrEqualAttribute : DataTypeAttribute
    {
        /// <summary>
        /// Gets the limit defined by the attribute.
        /// </summary>
        public Decimal Limit { get; private set; }

        /// <summary>
        /// Creates a new instance of the <see cref="LessThanOrEqualAttribute"/>.
        /// </summary>
        /// <param name="limit">Specifies the integer limit.</param>
        public LessThanOrEqualAttribute(Int32 limit)
            : this(Convert.ToDouble(limit))
        { }

        /// <summary>
        /// Creates a new instance of the <see cref="LessThanOrEqualAttribute"/>.
        /// </summary>
        /// <param name="limit">Specifies the floating point limit.</param>
        public LessThanOrEqualAttribute(Double limit)
            : base(DataType.Custom, ValidationResources.ErrorLessThanOrEqual)
        {
            // Each limit is converted through double, so it carries only the precision of a
            // double.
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
                // The comparison is inclusive: with a Limit of 100, the value 100 passes and
                // 100.01 fails.
                valid = (valid && result <= Limit);
            }

            return valid;
        }
    }
}
