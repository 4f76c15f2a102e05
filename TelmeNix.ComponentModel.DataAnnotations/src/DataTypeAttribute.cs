using System;
using System.ComponentModel.DataAnnotations;
using System.Globalization;

namespace TelmeNix.ComponentModel.DataAnnotations
{
    /// <summary>
    /// Base class for data type based validation attributes.
    /// </summary>
    public abstract class DataTypeAttribute : System.ComponentModel.DataAnnotations.DataTypeAttribute
    {
        /// <summary>
        /// Creates a new <see cref="DataTypeAttribute"/>.
        /// </summary>
        /// <param name="dataType">The data type to validate as <see cref="DataType"/></param>
        /// <param name="errorMessage">The error message to use</param>
        public DataTypeAttribute(DataType dataType, String errorMessage)
            : base(dataType)
        {
            // The message is stored as a composite format string; the overloads below fill {0}
            // with the name and {1} with the value.
            ErrorMessage = errorMessage;
        }

        /// <summary>
        /// Creates a new <see cref="DataTypeAttribute"/>.
        /// </summary>
        /// <param name="customDataType">The data type to validate as string</param>
        /// <param name="errorMessage">The error message to use</param>
        public DataTypeAttribute(String customDataType, String errorMessage)
            : base(customDataType)
        {
            // Same rule as the other constructor: the message is a format string filled in by
            // FormatErrorMessage.
            ErrorMessage = errorMessage;
        }

        /// <summary>
        /// Formats the error message.
        /// </summary>
        /// <param name="name">The name used in the message.</param>
        /// <returns>The formatted error message.</returns>
        public override string FormatErrorMessage(string name)
        {
            // Only {0} is supplied here, so a message that uses {1} would throw a FormatException
            // when formatted through this overload.
            return String.Format(CultureInfo.CurrentCulture, this.ErrorMessageString, name);
        }

        /// <summary>
        /// Formats the error message using the given values.
        /// </summary>
        /// <param name="name">The name used in the message.</param>
        /// <param name="value">The value used in the message.</param>
        /// <returns>The formatted error message.</returns>
        protected string FormatErrorMessage(string name, object value)
        {
            // The order fixes the placeholders: {0} is the name and {1} is the value. The messages
            // here put the limit or digit count in {0}, so subclasses pass that number in the name
            // slot.
            object[] parms = { name, value };
            return this.FormatErrorMessage(parms);
        }

        /// <summary>
        /// Formats the error message string using the given parameters.
        /// </summary>
        /// <param name="params">The parameters to use when formatting the message string.</param>
        /// <returns>The formatted error message string.</returns>
        private string FormatErrorMessage(object[] @params)
        {
            // CurrentCulture decides how a decimal value is written, so a limit of 2.5 may appear
            // as "2,5" under a culture that uses a comma separator.
            return String.Format(
                CultureInfo.CurrentCulture,
                this.ErrorMessageString,
                @params);
        }
    }
}
