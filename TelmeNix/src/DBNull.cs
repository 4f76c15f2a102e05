using System;
using System.Linq;

namespace TelmeNix
{
    /// <summary>
    /// Provides a static method to standardize data value casting.
    /// </summary>
    public static class DBNull
    {
        /// <summary>
        /// Represents a null value that can be assigned to the Value property of a DataColumn object.
        /// </summary>
        public static readonly System.DBNull Value = System.DBNull.Value;

        /// <summary>
        /// Returns a Nullable&lt;<paramref name="enumType"/>&gt; casted from a compatible data type.
        /// </summary>
        /// <param name="operand">The value that should be cast to an Enum.</param>
        /// <param name="enumType">The <see cref="Type"/> of Enum.</param>
        /// <returns>The Enum representation of the value or null if the value is empty.</returns>
        [Obsolete("Use generic typed version instead", true)]
        public static Enum ToNullableEnum(object operand, Type enumType)
        {
            // Only a compile error results from calling this method, because Obsolete is marked as
            // an error. The body is kept for binary callers.
            Enum result = null;

            // Null, DBNull and whitespace-only text all count as empty and yield null.
            if (operand != null && operand != Value && !string.IsNullOrWhiteSpace(Convert.ToString(operand)))
            {
                // The operand must convert to a 64-bit integer. An enum name such as "Red" fails
                // in Convert.ToInt64 rather than parsing.
                result = (Enum) Enum.Parse(enumType, Convert.ToInt64(operand).ToString());
            }

            return result;
        }

        /// <summary>
        /// Returns a Nullable&lt;Enum&gt; casted from a compatible data type.
        /// </summary>
        /// <typeparam name="T">The Enum type.</typeparam>
        /// <param name="operand">The value that should be cast to an Enum.</param>
        /// <returns>The Enum representation of the value or null if the value is empty or not defined.</returns>
        public static T? ToNullableEnum<T>(object operand) where T : struct, IConvertible
        {
            // Null is returned for empty input and also for values that T does not define.
            T? result = null;

            // The comparison with Value is by reference. That works because System.DBNull.Value is
            // a singleton.
            if (operand != null && operand != Value && !string.IsNullOrWhiteSpace(Convert.ToString(operand)))
            {
                // Enum.IsDefined accepts only a string or a value of T's exact underlying type. A
                // boxed long passed for an int-based enum throws ArgumentException instead of
                // returning null. Strings must match a member name exactly, so "1" is not defined
                // even when a member has value 1.
                if (Enum.IsDefined(typeof(T), operand))
                {
                    // Parsing the text form handles both names and numeric values that reached
                    // this point.
                    result = (T) Enum.Parse(typeof(T), operand.ToString());
                }
            }

            return result;
        }

        /// <summary>
        /// The default value for this type is null or <see cref="DBNull"/>.Value.
        /// </summary>
        /// <param name="operand"> The value to be evaluated</param>
        /// <returns> Returns the value or <see cref="DBNull"/>.Value</returns>
        public static object ToDBNull(this Enum operand)
        {
            // default(Enum) is null, so only a null operand is turned into DBNull.Value. Every
            // non-null enum value is returned as is.
            return operand.ToDBNull(default(Enum));
        }

        /// <summary>
        /// The form <param name="default"></param> defines the value to be replaced with a
        /// <see cref="DBNull"/>.Value
        /// </summary>
        /// <param name="operand"> The value to be evaluated</param>
        /// <param name="default"> The value to be compared with
        ///</param>
        /// <returns> Returns the value or <see cref="DBNull"/>.Value</returns>
        public static object ToDBNull(this Enum operand, Enum @default)
        {
            // Wraps the single default into an array so that one comparison path handles both
            // forms.
            return ToDBNull(operand, new[] { @default });
        }

        /// <summary>
        /// The form <param name="defaults"></param> defines the value to be replaced with a
        /// <see cref="DBNull"/>.Value
        /// </summary>
        /// <param name="operand"> The value to be evaluated</param>
        /// <param name="defaults"> The value to be compared with
        ///</param>
        /// <returns> Returns the value or System.DBNull.Value</returns>
        public static object ToDBNull(this Enum operand, Enum[] defaults)
        {
            object result = operand;

            // Contains uses Equals, so the enum type and the value must both match. A null
            // defaults array throws.
            if (defaults.Contains(operand))
            {
                result = DBNull.Value;
            }

            return result;
        }

        /// <summary>
        /// The form <param name="default"></param> defines the value to be replaced with a
        /// <see cref="DBNull"/>.Value
        /// </summary>
        /// <param name="operand"> The value to be evaluated</param>
        /// <returns> Returns the value or <see cref="DBNull"/>.Value</returns>
        public static object ToDBNull(this Guid operand)
        {
            // default(Guid) is Guid.Empty, so the all-zero Guid is written as DBNull.
            return operand.ToDBNull(default(Guid));
        }

        /// <summary>
        /// The form <param name="default"></param> defines the value to be replaced with a
        /// <see cref="DBNull"/>.Value
        /// </summary>
        /// <param name="operand"> The value to be evaluated</param>
        /// <param name="default"> The value to be compared with
        ///</param>
        /// <returns> Returns the value or <see cref="DBNull"/>.Value</returns>
        public static object ToDBNull(this Guid operand, Guid @default)
        {
            object result = operand;

            // This is value equality on the 128-bit Guid.
            if (operand == @default)
            {
                result = Value;
            }

            return result;
        }

        /// <summary>
        /// The form <param name="default"></param> defines the value to be replaced with a
        /// <see cref="DBNull"/>.Value
        /// </summary>
        /// <param name="operand"> The value to be evaluated</param>
        /// <returns> Returns the value or <see cref="DBNull"/>.Value</returns>
        public static object ToDBNull(this Guid? operand)
        {
            // With a null default, only a null operand becomes DBNull. Guid.Empty is kept as a
            // value.
            return operand.ToDBNull(default(Guid?));
        }

        /// <summary>
        /// The form <param name="default"></param> defines the value to be replaced with a
        /// <see cref="DBNull"/>.Value
        /// </summary>
        /// <param name="operand"> The value to be evaluated</param>
        /// <param name="default"> The value to be compared with
        ///</param>
        /// <returns> Returns the value or <see cref="DBNull"/>.Value</returns>
        public static object ToDBNull(this Guid? operand, Guid? @default)
        {
            object result = operand;

            // The lifted == treats two nulls as equal, and a null compared with a value as
            // unequal.
            if (operand == @default)
            {
                result = Value;
            }

            return result;
        }

        /// <summary>
        /// The default value for this type is false or <see cref="DBNull"/>.Value.
        /// </summary>
        /// <param name="operand"> The value to be evaluated</param>
        /// <returns> Returns the value or <see cref="DBNull"/>.Value</returns>
        public static object ToDBNull(this bool operand)
        {
            // Here false becomes DBNull and true is kept. A false stored through this overload
            // reads back as a database null.
            return operand.ToDBNull(default(bool));
        }

        /// <summary>
        /// The form <param name="default"></param> defines the value to be replaced with a
        /// <see cref="DBNull"/>.Value
        /// </summary>
        /// <param name="operand"> The value to be evaluated</param>
        /// <param name="default"> The value to be compared with
        ///</param>
        /// <returns> Returns the value or <see cref="DBNull"/>.Value</returns>
        public static object ToDBNull(this bool operand, bool @default)
        {
            object result = operand;

            if (operand == @default)
            {
                result = Value;
            }

            return result;
        }

        /// <summary>
        /// The default value for this type is null or <see cref="DBNull"/>.Value.
        /// </summary>
        /// <param name="operand"> The value to be evaluated</param>
        /// <returns> Returns the value or <see cref="DBNull"/>.Value</returns>
        public static object ToDBNull(this bool? operand)
        {
            // Only null becomes DBNull. A stored false stays false.
            return operand.ToDBNull(default(bool?));
        }

        /// <summary>
        /// The form <param name="default"></param> defines the value to be replaced with a
        /// <see cref="DBNull"/>.Value
        /// </summary>
        /// <param name="operand"> The value to be evaluated</param>
        /// <param name="default"> The value to be compared with
        ///</param>
        /// <returns> Returns the value or <see cref="DBNull"/>.Value</returns>
        public static object ToDBNull(this bool? operand, bool? @default)
        {
            object result = operand;

            // Comparing the coalesced values alone would make null equal to false. The HasValue
            // check keeps them apart. For example, operand false with default null is returned
            // unchanged, and null with null gives DBNull.
            if ((operand ?? default(bool)) == (@default ?? default(bool)) && operand.HasValue == @default.HasValue)
            {
                result = Value;
            }

            return result;
        }

        /// <summary>
        /// The default value for this type is 0 or <see cref="DBNull"/>.Value.
        /// </summary>
        /// <param name="operand"> The value to be evaluated</param>
        /// <returns> Returns the value or <see cref="DBNull"/>.Value</returns>
        public static object ToDBNull(this int operand)
        {
            // Zero becomes DBNull, so a real 0 cannot be stored through this overload.
            return operand.ToDBNull(default(int));
        }

        /// <summary>
        /// The form <param name="default"></param> defines the value to be replaced with a
        /// <see cref="DBNull"/>.Value
        /// </summary>
        /// <param name="operand"> The value to be evaluated</param>
        /// <param name="default"> The value to be compared with
        ///</param>
        /// <returns> Returns the value or <see cref="DBNull"/>.Value</returns>
        public static object ToDBNull(this int operand, int @default)
        {
            object result = operand;

            if (operand == @default)
            {
                result = Value;
            }

            return result;
        }

        /// <summary>
        /// The default value for this type is null or <see cref="DBNull"/>.Value.
        /// </summary>
        /// <param name="operand"> The value to be evaluated</param>
        /// <returns> Returns the value or <see cref="DBNull"/>.Value</returns>
        public static object ToDBNull(this int? operand)
        {
            // Only null becomes DBNull; 0 is kept.
            return operand.ToDBNull(default(int?));
        }

        /// <summary>
        /// The form <param name="default"></param> defines the value to be replaced with a
        /// <see cref="DBNull"/>.Value
        /// </summary>
        /// <param name="operand"> The value to be evaluated</param>
        /// <param name="default"> The value to be compared with
        ///</param>
        /// <returns> Returns the value or <see cref="DBNull"/>.Value</returns>
        public static object ToDBNull(this int? operand, int? @default)
        {
            object result = operand;

            // Same rule as the bool? version: null and 0 are distinct, because HasValue must also
            // agree.
            if ((operand ?? default(int)) == (@default ?? default(int)) && operand.HasValue == @default.HasValue)
            {
                result = Value;
            }

            return result;
        }

        /// <summary>
        /// The default value for this type is null or <see cref="DBNull"/>.Value.
        /// </summary>
        /// <param name="operand"> The value to be evaluated</param>
        /// <returns> Returns the value or <see cref="DBNull"/>.Value</returns>
        public static object ToDBNull(this long? operand)
        {
            // Only null becomes DBNull; 0L is kept.
            return operand.ToDBNull(default(long?));
        }

        /// <summary>
        /// The form <param name="default"></param> defines the value to be replaced with a
        /// <see cref="DBNull"/>.Value
        /// </summary>
        /// <param name="operand"> The value to be evaluated</param>
        /// <param name="default"> The value to be compared with
        ///</param>
        /// <returns> Returns the value or <see cref="DBNull"/>.Value</returns>
        public static object ToDBNull(this long? operand, long? @default)
        {
            // Routed through the array form so that a single default and several defaults share
            // one comparison.
            return operand.ToDBNull(new long?[] { @default });
        }

        /// <summary>
        /// The form <param name="defaults"></param> defines the value to be replaced with a
        /// <see cref="DBNull"/>.Value
        /// </summary>
        /// <param name="operand"> The value to be evaluated</param>
        /// <param name="defaults"> The values to be compared with
        ///</param>
        /// <returns> Returns the value or <see cref="DBNull"/>.Value</returns>
        public static object ToDBNull(this long? operand, long?[] defaults)
        {
            object result = operand;

            // Contains compares nullable values with Equals, so a null entry in defaults matches a
            // null operand. A null defaults array throws.
            if (defaults.Contains(operand))
            {
                result = Value;
            }

            return result;
        }

        /// <summary>
        /// The default value for this type is 0 or <see cref="DBNull"/>.Value.
        /// </summary>
        /// <param name="operand"> The value to be evaluated</param>
        /// <returns> Returns the value or <see cref="DBNull"/>.Value</returns>
        public static object ToDBNull(this decimal operand)
        {
            // decimal.Zero becomes DBNull. Because decimal equality ignores scale, 0.00m also
            // matches.
            return operand.ToDBNull(decimal.Zero);
        }

        /// <summary>
        /// The form <param name="default"></param> defines the value to be replaced with a
        /// <see cref="DBNull"/>.Value
        /// </summary>
        /// <param name="operand"> The value to be evaluated</param>
        /// <param name="default"> The value to be compared with
        ///</param>
        /// <returns> Returns the value or <see cref="DBNull"/>.Value</returns>
        public static object ToDBNull(this decimal operand, decimal @default)
        {
            object result = operand;

            // Decimal equality ignores trailing zeros: 1.0m equals 1.00m.
            if (operand == @default)
            {
                result = Value;
            }

            return result;
        }

        /// <summary>
        /// The default value for this type is null or <see cref="DBNull"/>.Value.
        /// </summary>
        /// <param name="operand"> The value to be evaluated</param>
        /// <returns> Returns the value or <see cref="DBNull"/>.Value</returns>
        public static object ToDBNull(this decimal? operand)
        {
            // Only null becomes DBNull; 0m is kept.
            return operand.ToDBNull(default(decimal?));
        }

        /// <summary>
        /// The form <param name="default"></param> defines the value to be replaced with a
        /// <see cref="DBNull"/>.Value
        /// </summary>
        /// <param name="operand"> The value to be evaluated</param>
        /// <param name="default"> The value to be compared with
        ///</param>
        /// <returns> Returns the value or <see cref="DBNull"/>.Value</returns>
        public static object ToDBNull(this decimal? operand, decimal? @default)
        {
            object result = operand;

            // HasValue must agree as well, so null and 0m do not match each other.
            if ((operand ?? default(decimal)) == (@default ?? default(decimal)) && operand.HasValue == @default.HasValue)
            {
                result = Value;
            }

            return result;
        }

        /// <summary>
        /// The default value for this type is null or <see cref="DBNull"/>.Value.
        /// </summary>
        /// <param name="operand"> The value to be evaluated</param>
        /// <returns> Returns the value or <see cref="DBNull"/>.Value</returns>
        public static object ToDBNull(this string operand)
        {
            // Only a null string becomes DBNull. An empty or whitespace-only string is stored as
            // is.
            return operand.ToDBNull(default(string));
        }

        /// <summary>
        /// The form <param name="default"></param> defines the value to be replaced with a
        /// <see cref="DBNull"/>.Value
        /// </summary>
        /// <param name="operand"> The value to be evaluated</param>
        /// <param name="default"> The value to be compared with
        ///</param>
        /// <returns> Returns the value or <see cref="DBNull"/>.Value</returns>
        public static object ToDBNull(this string operand, string @default)
        {
            // An array with a single null element is valid here and matches a null operand.
            return operand.ToDBNull(new[] { @default });
        }

        /// <summary>
        /// The form <param name="defaults"></param> defines the value to be replaced with a
        /// <see cref="DBNull"/>.Value
        /// </summary>
        /// <param name="operand"> The value to be evaluated</param>
        /// <param name="defaults"> The value to be compared with
        ///</param>
        /// <returns> Returns the value or System.DBNull.Value</returns>
        public static object ToDBNull(this string operand, string[] defaults)
        {
            object result = operand;

            // Contains uses ordinal, case-sensitive string equality.
            if (defaults.Contains(operand))
            {
                result = Value;
            }

            return result;
        }

        /// <summary>
        /// Returns a Guid casted from a compatible data type.
        /// </summary>
        /// <param name="operand">The value that should be cast to a Guid.</param>
        /// <returns>The Guid representation of the value or <see cref="Guid.Empty"/> if the value is null.</returns>
        public static Guid ToGuid(object operand)
        {
            // Value cannot throw here, because the fallback is Guid.Empty and never null.
            return ToNullableGuid(operand, Guid.Empty).Value;
        }

        /// <summary>
        /// Returns a Guid casted from a compatible data type.
        /// </summary>
        /// <param name="operand">The value that should be cast to a Guid.</param>
        /// <param name="default">The default value to return if the value is null.</param>
        /// <returns>The Guid representation of the value or the default value if the value is null.</returns>
        public static Guid ToGuid(object operand, Guid @default)
        {
            // Value cannot throw here, because the fallback is a non-null Guid.
            return ToNullableGuid(operand, @default).Value;
        }

        /// <summary>
        /// Returns a Nullable&lt;Guid&gt; casted from a compatible data type.
        /// </summary>
        /// <param name="operand">The value that should be cast to a Guid.</param>
        /// <returns>The Guid representation of the value or null if the value is null.</returns>
        public static Guid? ToNullableGuid(object operand)
        {
            return ToNullableGuid(operand, null);
        }

        /// <summary>
        /// Returns a Nullable&lt;Guid&gt; casted from a compatible data type.
        /// </summary>
        /// <param name="operand">The value that should be cast to a Guid.</param>
        /// <param name="default">The default value to return if the value is null.</param>
        /// <returns>The Guid representation of the value or the provided default value if the value is null.</returns>
        public static Guid? ToNullableGuid(object operand, Guid? @default)
        {
            Guid? result = @default;

            // Null and DBNull return the default. Any other input must already be a boxed Guid.
            if (operand != null && operand != Value)
            {
                // This is an unboxing cast, not a parse. A string or byte[] throws
                // InvalidCastException instead of returning the default.
                result = (Guid) operand;
            }

            return result;
        }

        /// <summary>
        /// Returns a <see cref="DateTime"/> value (and should be considered as Local time)
        /// casted from a compatible data type.
        /// </summary>
        /// <param name="operand">The value that should be cast to a Date.</param>
        /// <returns>The Date representation of the value or <see cref="DateTime.MinValue"/> if the value is null or cannot be parsed.</returns>
        public static DateTime ToDateTime(this object operand)
        {
            // The fallback DateTime.MinValue is non-null, so Value never throws. Unparseable text
            // yields MinValue.
            return ToNullableDateTime(operand, new DateTime?(DateTime.MinValue), null).Value;
        }

        /// <summary>
        /// Returns a <see cref="DateTime"/> value (and should be considered as Local time)
        /// casted from a compatible data type.
        /// </summary>
        /// <param name="operand">The value that should be cast to a Date.</param>
        /// <param name="format">The exact format of a string value, or null for any format.</param>
        /// <returns>The Date representation of the value or <see cref="DateTime.MinValue"/> if the value is null or cannot be parsed.</returns>
        public static DateTime ToDateTime(object operand, string format)
        {
            // Value is safe because the fallback is never null. format applies only to string
            // input.
            return ToNullableDateTime(operand, new DateTime?(DateTime.MinValue), format).Value;
        }

        /// <summary>
        /// Returns a <see cref="DateTime"/> value (and should be considered as Local time)
        /// casted from a compatible data type.
        /// </summary>
        /// <param name="operand">The value that should be cast to a Date.</param>
        /// <param name="default">The default value required if the conversion fails.</param>
        /// <returns>The Date representation of the value or the provided default value on error.</returns>
        public static DateTime ToDateTime(object operand, DateTime @default)
        {
            // Uses the two-argument overload, which passes a null format, so any parseable text is
            // accepted.
            return ToNullableDateTime(operand, new DateTime?(@default)).Value;
        }

        /// <summary>
        /// Returns a <see cref="DateTime"/> value (and should be considered as Local time)
        /// casted from a compatible data type.
        /// </summary>
        /// <param name="operand">The value that should be cast to a date.</param>
        /// <param name="default">The default value required if the conversion fails.</param>
        /// <param name="format">The exact format of a string value, or null for any format.</param>
        /// <returns>The Date representation of the value or the provided default value on error.</returns>
        public static DateTime ToDateTime(
            object operand,
            DateTime @default,
            string format)
        {
            // Value is safe because the default passed in is always non-null.
            return ToNullableDateTime(operand, new DateTime?(@default), format).Value;
        }

        /// <summary>
        /// Returns a Nullable&lt;<see cref="DateTime"/>&gt; (and should be considered as Local time)
        /// casted from a compatible data type.
        /// </summary>
        /// <param name="operand">The value that should be cast to a date.</param>
        /// <returns>The date representation of the value or null if the value is null or cannot be parsed.</returns>
        public static DateTime? ToNullableDateTime(object operand)
        {
            return ToNullableDateTime(operand, null, null);
        }

        /// <summary>
        /// Returns a Nullable&lt;<see cref="DateTime"/>&gt; (and should be considered as Local time)
        /// casted from a compatible data type.
        /// </summary>
        /// <param name="operand">The value that should be cast to a date.</param>
        /// <param name="format">The exact format of a string value, or null for any format.</param>
        /// <returns>The date representation of the value or null if the value is null or cannot be parsed.</returns>
        public static DateTime? ToNullableDateTime(
            object operand,
            string format)
        {
            return ToNullableDateTime(operand, null, format);
        }

        /// <summary>
        /// Returns a Nullable&lt;<see cref="DateTime"/>&gt; (and should be considered as Local time) casted from
        /// a compatible data type.
        /// </summary>
        /// <param name="operand">The value that should be cast to a date.</param>
        /// <param name="default">The default value required if the conversion fails.</param>
        /// <returns>The date representation of the value or the provided default value on error.</returns>
        public static DateTime? ToNullableDateTime(object operand,
            DateTime? @default)
        {
            return ToNullableDateTime(operand, @default, null);
        }

        /// <summary>
        /// Returns a Nullable&lt;<see cref="DateTime"/>&gt; (and should be considered as Local time) casted from
        /// a compatible data type.
        /// </summary>
        /// <param name="operand">The value that should be cast to a date.</param>
        /// <param name="default">The default value required if the conversion fails.</param>
        /// <param name="format">The exact format of a string value, or null for any format.</param>
        /// <returns>The date representation of the value or the provided default value on error.</returns>
        public static DateTime? ToNullableDateTime(
            object operand,
            DateTime? @default,
            string format)
        {
            var result = @default;

            // Null and DBNull return the default without any parsing.
            if (operand != null && operand != Value)
            {
                // Only strings take the tolerant path. Unparseable text returns the default rather
                // than throwing.
                if (operand is string)
                {
                    DateTime temp = DateTime.MinValue;

                    if (format == null)
                    {
                        // Parses with the current culture and no fixed format, so "03/04/2020" is
                        // read as March 4 or April 3 depending on the thread culture.
                        result = DateTime.TryParse(
                            (string) operand,
                            out temp)
                            ? temp
                            : @default;
                    }
                    else
                    {
                        // The text must match format exactly, read in the current culture. Any
                        // extra text makes the parse fail and returns the default.
                        result = DateTime.TryParseExact(
                            (string) operand,
                            format,
                            System.Globalization.CultureInfo.CurrentCulture,
                            System.Globalization.DateTimeStyles.None,
                            out temp)
                            ? temp
                            : @default;
                    }
                }
                else
                {
                    // Non-string input goes through Convert. A boxed DateTime is returned
                    // unchanged, but an unconvertible type throws InvalidCastException rather than
                    // returning the default.
                    result = Convert.ToDateTime(operand);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns a <see cref="DateTimeOffset"/> value (and should be considered
        /// as UTC time) casted from a compatible data type.
        /// </summary>
        /// <param name="operand">The value that should be cast to a Date.</param>
        /// <returns>The Date representation of the value or <see cref="DateTimeOffset.MinValue"/> if the value is null or cannot be parsed.</returns>
        public static DateTimeOffset ToDateTimeOffset(object operand)
        {
            return ToNullableDateTimeOffset(operand, DateTimeOffset.MinValue).Value;
        }

        /// <summary>
        /// Returns a <see cref="DateTimeOffset"/> value (and should be considered as UTC time)
        /// casted from a compatible data type.
        /// </summary>
        /// <param name="operand">The value that should be cast to a Date.</param>
        /// <param name="default">The default value required if the conversion fails.</param>
        /// <returns>The Date representation of the value or the provided default value on error.</returns>
        public static DateTimeOffset ToDateTimeOffset(object operand,
            DateTimeOffset @default)
        {
            return ToNullableDateTimeOffset(operand, @default).Value;
        }

        /// <summary>
        /// Returns a Nullable&lt;<see cref="DateTimeOffset"/>&gt; value (and should be considered as UTC time)
        /// casted from a compatible data type.
        /// </summary>
        /// <param name="operand">The value that should be cast to a date.</param>
        /// <returns>The Date representation of the value or null if the value is null or cannot be parsed.</returns>
        public static DateTimeOffset? ToNullableDateTimeOffset(object operand)
        {
            return ToNullableDateTimeOffset(operand, null);
        }

        /// <summary>
        /// Returns a Nullable&lt;<see cref="DateTimeOffset"/>&gt; value (and should be considered as UTC time) casted from
        /// a compatible data type.
        /// </summary>
        /// <param name="operand">The value that should be cast to a date.</param>
        /// <param name="default">The default value required if the conversion fails.</param>
        /// <returns>The date representation of the value or the provided default value on error.</returns>
        public static DateTimeOffset? ToNullableDateTimeOffset(object operand,
            DateTimeOffset? @default)
        {
            // Null and DBNull return the default.
            var result = @default;

            if (operand != null && operand != Value)
            {
                // A boxed DateTimeOffset keeps its own offset untouched.
                if (operand is DateTimeOffset)
                {
                    result = (DateTimeOffset) operand;
                }
                else if (operand is string)
                {
                    DateTimeOffset temp = DateTimeOffset.MinValue;

                    // Text without an offset is read as local time by DateTimeOffset.TryParse.
                    // Unparseable text returns the default.
                    result = DateTimeOffset.TryParse(
                        (string) operand,
                        out temp)
                        ? temp
                        : @default;
                }
                else
                {
                    DateTime converted = Convert.ToDateTime(operand);
                    // A DateTime of Unspecified kind, which database reads usually produce, is
                    // taken as UTC and gets offset +00:00. A Local-kind value keeps the machine's
                    // local offset.
                    converted = converted.Kind == DateTimeKind.Unspecified ? new DateTime(converted.Ticks, DateTimeKind.Utc) : converted;
                    // A Utc-kind value gives offset zero. A Local-kind value uses the local zone's
                    // offset at that instant.
                    result = new DateTimeOffset(converted);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns a <see cref="TimeSpan"/> value casted from a compatible data type.
        /// </summary>
        /// <param name="operand">The value that should be cast to a TimeSpan.</param>
        /// <returns>The TimeSpan representation of the value or <see cref="TimeSpan.MinValue"/> if the value is null or cannot be parsed.</returns>
        public static TimeSpan ToTimeSpan(this object operand)
        {
            // The fallback TimeSpan.MinValue is non-null, so Value never throws.
            return ToNullableTimeSpan(operand, TimeSpan.MinValue).Value;
        }

        /// <summary>
        /// Returns a <see cref="TimeSpan"/> value casted from a compatible data type.
        /// </summary>
        /// <param name="operand">The value that should be cast to a TimeSpan.</param>
        /// <param name="default">The default value required if the conversion fails.</param>
        /// <returns>The TimeSpan representation of the value or the provided default value on error.</returns>
        public static TimeSpan ToDateTime(object operand, TimeSpan @default)
        {
            // Despite its name, this overload returns a TimeSpan. It is told apart from the
            // DateTime overloads only by the type of its default.
            return ToNullableTimeSpan(operand, @default).Value;
        }

        /// <summary>
        /// Returns a Nullable&lt;<see cref="TimeSpan"/>&gt; value casted from a compatible data type.
        /// </summary>
        /// <param name="operand">The value that should be cast to a TimeSpan.</param>
        /// <returns>The TimeSpan representation of the value or null if the value is null or cannot be parsed.</returns>
        public static TimeSpan? ToNullableTimeSpan(object operand)
        {
            return ToNullableTimeSpan(operand, null);
        }

        /// <summary>
        /// Returns a Nullable&lt;<see cref="TimeSpan"/>&gt; casted from a compatible data type.
        /// </summary>
        /// <param name="operand">The value that should be cast to a TimeSpan.</param>
        /// <param name="default">The default value required if the conversion fails.</param>
        /// <returns>The TimeSpan representation of the value or the provided default value on error.</returns>
        public static TimeSpan? ToNullableTimeSpan(
            object operand,
            TimeSpan? @default)
        {
            var result = @default;

            if (operand != null && operand != Value)
            {
                // Text is parsed with the current culture. Unparseable text returns the default.
                if (operand is string)
                {
                    TimeSpan temp = TimeSpan.MinValue;

                    result = TimeSpan.TryParse((string)operand, out temp) ? temp : @default;
                }
                else
                {
                    // This is an unboxing cast. Only a boxed TimeSpan is accepted, and any other
                    // type throws InvalidCastException.
                    result = (TimeSpan)operand;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns a boolean value casted from a compatible data type.
        /// </summary>
        /// <param name="operand">The value that should be cast to a boolean.</param>
        /// <returns>The boolean representation of the value or false if the value is empty.</returns>
        public static bool ToBoolean(this object operand)
        {
            // Null, DBNull and blank text all give false.
            return ToNullableBoolean(operand, false).Value;
        }

        /// <summary>
        /// Returns a boolean value casted from a compatible data type.
        /// </summary>
        /// <param name="operand">The value that should be cast to a boolean.</param>
        /// <param name="default">The default value required if the value is empty.</param>
        /// <returns>The boolean representation of the value or the provided default value if the value is empty.</returns>
        public static bool ToBoolean(object operand, bool @default)
        {
            return ToNullableBoolean(operand, new bool?(@default)).Value;
        }

        /// <summary>
        /// Returns a Nullable&lt;bool&gt; casted from a compatible data type.
        /// </summary>
        /// <param name="operand">The value that should be cast to a boolean.</param>
        /// <returns>The boolean representation of the value or null if the value is empty.</returns>
        public static bool? ToNullableBoolean(object operand)
        {
            return ToNullableBoolean(operand, null);
        }

        /// <summary>
        /// Returns a Nullable&lt;bool&gt; casted from a compatible data type.
        /// </summary>
        /// <param name="operand">The value that should be cast to a boolean.</param>
        /// <param name="default">The default value required if the value is empty.</param>
        /// <returns>The boolean representation of the value or the provided default value if the value is empty.</returns>
        public static bool? ToNullableBoolean(object operand, bool? @default)
        {
            var result = @default;

            // Whitespace-only text counts as empty and returns the default instead of throwing.
            if (operand != null && operand != Value && !string.IsNullOrWhiteSpace(Convert.ToString(operand)))
            {
                // Numbers convert as nonzero meaning true. Text must be "True" or "False",
                // ignoring case. "1" or "yes" throws FormatException.
                result = Convert.ToBoolean(operand);
            }

            return result;
        }

        /// <summary>
        /// Returns a byte value casted from a compatible data type.
        /// </summary>
        /// <param name="operand">The value that should be cast to a byte.</param>
        /// <returns>The byte representation of the value or 0 if the value is empty.</returns>
        public static byte ToByte(object operand)
        {
            // The fallback 0 is non-null, so Value never throws.
            return ToNullableByte(operand, new byte?((byte)0)).Value;
        }

        /// <summary>
        /// Returns a byte value casted from a compatible data type.
        /// </summary>
        /// <param name="operand">The value that should be cast to a byte.</param>
        /// <param name="default">The default value required if the value is empty.</param>
        /// <returns>The byte representation of the value or the provided default value if the value is empty.</returns>
        public static byte ToByte(object operand, byte @default)
        {
            return ToNullableByte(operand, @default).Value;
        }

        /// <summary>
        /// Returns a Nullable&lt;byte&gt; casted from a compatible data type.
        /// </summary>
        /// <param name="operand">The value that should be cast to a byte.</param>
        /// <returns>The byte representation of the value or null if the value is empty.</returns>
        public static byte? ToNullableByte(object operand)
        {
            return ToNullableByte(operand, null);
        }

        /// <summary>
        /// Returns a Nullable&lt;byte&gt; casted from a compatible data type.
        /// </summary>
        /// <param name="operand">The value that should be cast to a byte.</param>
        /// <param name="default">The default value required if the value is empty.</param>
        /// <returns>The byte representation of the value or the provided default value if the value is empty.</returns>
        public static byte? ToNullableByte(object operand, byte? @default)
        {
            var result = @default;

            // Blank text counts as empty.
            if (operand != null && operand != Value && !string.IsNullOrWhiteSpace(Convert.ToString(operand)))
            {
                // No decimal pre-parse happens here, unlike the Int16/32/64 versions. "2.5" throws
                // FormatException, while a boxed double 2.5 rounds to even and gives 2. Values
                // outside 0-255 throw OverflowException.
                result = Convert.ToByte(operand);
            }

            return result;
        }

        /// <summary>
        /// Returns a short value casted from a compatible data type.
        /// </summary>
        /// <param name="operand">The value that should be cast to a short.</param>
        /// <returns>The short representation of the value or 0 if the value is empty.</returns>
        public static short ToInt16(object operand)
        {
            // The fallback 0 is non-null, so Value never throws.
            return ToNullableInt16(operand, new short?((short) 0)).Value;
        }

        /// <summary>
        /// Returns a short value casted from a compatible data type.
        /// </summary>
        /// <param name="operand">The value that should be cast to a short.</param>
        /// <param name="default">The default value required if the value is empty.</param>
        /// <returns>The short representation of the value or the provided default value if the value is empty.</returns>
        public static short ToInt16(object operand, short @default)
        {
            return ToNullableInt16(operand, new short?(@default)).Value;
        }

        /// <summary>
        /// Returns a Nullable&lt;short&gt; casted from a compatible data type.
        /// </summary>
        /// <param name="operand">The value that should be cast to a short.</param>
        /// <returns>The short representation of the value or null if the value is empty.</returns>
        public static short? ToNullableInt16(object operand)
        {
            return ToNullableInt16(operand, null);
        }

        /// <summary>
        /// Returns a Nullable&lt;short&gt; casted from a compatible data type.
        /// </summary>
        /// <param name="operand">The value that should be cast to a short.</param>
        /// <param name="default">The default value required if the value is empty.</param>
        /// <returns>The short representation of the value or the provided default value if the value is empty.</returns>
        public static short? ToNullableInt16(object operand, short? @default)
        {
            var result = @default;

            // Blank text counts as empty and returns the default.
            if (operand != null && operand != Value && !string.IsNullOrWhiteSpace(Convert.ToString(operand)))
            {
                decimal number = default(decimal);

                // Parsing the text as decimal first lets "12.0" and "1e2" style inputs through.
                // The text is read in the current culture.
                if (Decimal.TryParse(operand.ToString(), out number))
                {
                    // Decimal.ToInt16 truncates toward zero: 12.7 gives 12 and -12.7 gives -12.
                    // Values outside -32768 to 32767 throw OverflowException.
                    result = Decimal.ToInt16(number);
                }
                else
                {
                    // Reached only when the text form is not a decimal number. Convert may still
                    // throw for such input.
                    result = Convert.ToInt16(operand);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns an int value casted from a compatible data type.
        /// </summary>
        /// <param name="operand">The value that should be cast to an int.</param>
        /// <returns>The int representation of the value or 0 if the value is empty.</returns>
        public static int ToInt32(this object operand)
        {
            return ToNullableInt32(operand, new int?(0)).Value;
        }

        /// <summary>
        /// Returns an int value casted from a compatible data type.
        /// </summary>
        /// <param name="operand">The value that should be cast to an int.</param>
        /// <param name="default">The default value required if the value is empty.</param>
        /// <returns>The int representation of the value or the provided default value if the value is empty.</returns>
        public static int ToInt32(object operand, int @default)
        {
            return ToNullableInt32(operand, new int?(@default)).Value;
        }

        /// <summary>
        /// Returns a Nullable&lt;int&gt; casted from a compatible data type.
        /// </summary>
        /// <param name="operand">The value that should be cast to an int.</param>
        /// <returns>The int representation of the value or null if the value is empty.</returns>
        public static int? ToNullableInt32(object operand)
        {
            return ToNullableInt32(operand, null);
        }

        /// <summary>
        /// Returns a Nullable&lt;int&gt; casted from a compatible data type.
        /// </summary>
        /// <param name="operand">The value that should be cast to an int.</param>
        /// <param name="default">The default value required if the value is empty.</param>
        /// <returns>The int representation of the value or the provided default value if the value is empty.</returns>
        public static int? ToNullableInt32(object operand, int? @default)
        {
            var result = @default;

            // Blank text counts as empty. A non-numeric string continues to Convert.ToInt32 and
            // throws there.
            if (operand != null && operand != Value && !string.IsNullOrWhiteSpace(Convert.ToString(operand)))
            {
                decimal number = default(decimal);

                if (Decimal.TryParse(operand.ToString(), out number))
                {
                    // Truncates toward zero, so "3.9" gives 3, not 4. Values beyond the int range
                    // throw OverflowException.
                    result = Decimal.ToInt32(number);
                }
                else
                {
                    // Reached when the text is not a parseable decimal, for example a bool, whose
                    // Convert result is 1 or 0.
                    result = Convert.ToInt32(operand);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns a long value casted from a compatible data type.
        /// </summary>
        /// <param name="operand">The value that should be cast to a long.</param>
        /// <returns>The long representation of the value or 0 if the value is empty.</returns>
        public static long ToInt64(object operand)
        {
            return ToNullableInt64(operand, new long?(0L)).Value;
        }

        /// <summary>
        /// Returns a long value casted from a compatible data type.
        /// </summary>
        /// <param name="operand">The value that should be cast to a long.</param>
        /// <param name="default">The default value required if the value is empty.</param>
        /// <returns>The long representation of the value or the provided default value if the value is empty.</returns>
        public static long ToInt64(object operand, long @default)
        {
            return ToNullableInt64(operand, new long?(@default)).Value;
        }

        /// <summary>
        /// Returns a Nullable&lt;long&gt; casted from a compatible data type.
        /// </summary>
        /// <param name="operand">The value that should be cast to a long.</param>
        /// <returns>The long representation of the value or null if the value is empty.</returns>
        public static long? ToNullableInt64(object operand)
        {
            return ToNullableInt64(operand, null);
        }

        /// <summary>
        /// Returns a Nullable&lt;long&gt; casted from a compatible data type.
        /// </summary>
        /// <param name="operand">The value that should be cast to a long.</param>
        /// <param name="default">The default value required if the value is empty.</param>
        /// <returns>The long representation of the value or the provided default value if the value is empty.</returns>
        public static long? ToNullableInt64(object operand, long? @default)
        {
            var result = @default;

            // The decimal pre-parse only covers values within decimal's range, about ±7.9e28.
            if (operand != null && operand != Value && !string.IsNullOrWhiteSpace(Convert.ToString(operand)))
            {
                decimal number = default(decimal);

                if (Decimal.TryParse(operand.ToString(), out number))
                {
                    // Truncates toward zero. Values beyond the long range throw OverflowException.
                    result = Decimal.ToInt64(number);
                }
                else
                {
                    result = Convert.ToInt64(operand);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns a float value casted from a compatible data type.
        /// </summary>
        /// <param name="operand">The value that should be cast to a float.</param>
        /// <returns>The float representation of the value or 0 if the value is empty.</returns>
        public static float ToSingle(object operand)
        {
            return ToNullableSingle(operand, new float?(0f)).Value;
        }

        /// <summary>
        /// Returns a float value casted from a compatible data type.
        /// </summary>
        /// <param name="operand">The value that should be cast to a float.</param>
        /// <param name="default">The default value required if the value is empty.</param>
        /// <returns>The float representation of the value or the provided default value if the value is empty.</returns>
        public static float ToSingle(object operand, float @default)
        {
            return ToNullableSingle(operand, new float?(@default)).Value;
        }

        /// <summary>
        /// Returns a Nullable&lt;float&gt; casted from a compatible data type.
        /// </summary>
        /// <param name="operand">The value that should be cast to a float.</param>
        /// <returns>The float representation of the value or null if the value is empty.</returns>
        public static float? ToNullableSingle(object operand)
        {
            return ToNullableSingle(operand, null);
        }

        /// <summary>
        /// Returns a Nullable&lt;float&gt; casted from a compatible data type.
        /// </summary>
        /// <param name="operand">The value that should be cast to a float.</param>
        /// <param name="default">The default value required if the value is empty.</param>
        /// <returns>The float representation of the value or the provided default value if the value is empty.</returns>
        public static float? ToNullableSingle(object operand, float? @default)
        {
            var result = @default;

            if (operand != null && operand != Value && !string.IsNullOrWhiteSpace(Convert.ToString(operand)))
            {
                // Strings are parsed with the current culture, so "1,5" means 1.5 in some cultures
                // and 15 in others. Unparseable text throws.
                result = Convert.ToSingle(operand);
            }

            return result;
        }

        /// <summary>
        /// Returns a double value casted from a compatible data type.
        /// </summary>
        /// <param name="operand">The value that should be cast to a double.</param>
        /// <returns>The double representation of the value or 0 if the value is empty.</returns>
        public static double ToDouble(object operand)
        {
            return ToNullableDouble(operand, new double?(0)).Value;
        }

        /// <summary>
        /// Returns a double value casted from a compatible data type.
        /// </summary>
        /// <param name="operand">The value that should be cast to a double.</param>
        /// <param name="default">The default value required if the value is empty.</param>
        /// <returns>The double representation of the value or the provided default value if the value is empty.</returns>
        public static double ToDouble(object operand, double @default)
        {
            return ToNullableDouble(operand, new double?(@default)).Value;
        }

        /// <summary>
        /// Returns a Nullable&lt;double&gt; casted from a compatible data type.
        /// </summary>
        /// <param name="operand">The value that should be cast to a double.</param>
        /// <returns>The double representation of the value or null if the value is empty.</returns>
        public static double? ToNullableDouble(object operand)
        {
            return ToNullableDouble(operand, null);
        }

        /// <summary>
        /// Returns a Nullable&lt;double&gt; casted from a compatible data type.
        /// </summary>
        /// <param name="operand">The value that should be cast to a double.</param>
        /// <param name="default">The default value required if the value is empty.</param>
        /// <returns>The double representation of the value or the provided default value if the value is empty.</returns>
        public static double? ToNullableDouble(object operand, double? @default)
        {
            var result = @default;

            if (operand != null && operand != Value && !string.IsNullOrWhiteSpace(Convert.ToString(operand)))
            {
                // Conversion uses the current culture for strings. Unlike the integer versions,
                // the fraction is kept.
                result = Convert.ToDouble(operand);
            }

            return result;
        }

        /// <summary>
        /// Returns a decimal value casted from a compatible data type.
        /// </summary>
        /// <param name="operand">The value that should be cast to a decimal.</param>
        /// <returns>The decimal representation of the value or 0 if the value is empty.</returns>
        public static decimal ToDecimal(object operand)
        {
            return ToNullableDecimal(operand, new decimal?(0)).Value;
        }

        /// <summary>
        /// Returns a decimal value casted from a compatible data type.
        /// </summary>
        /// <param name="operand">The value that should be cast to a decimal.</param>
        /// <param name="default">The default value required if the value is empty.</param>
        /// <returns>The decimal representation of the value or the provided default value if the value is empty.</returns>
        public static decimal ToDecimal(object operand, decimal @default)
        {
            return ToNullableDecimal(operand, new decimal?(@default)).Value;
        }

        /// <summary>
        /// Returns a Nullable&lt;decimal&gt; casted from a compatible data type.
        /// </summary>
        /// <param name="operand">The value that should be cast to a decimal.</param>
        /// <returns>The decimal representation of the value or null if the value is empty.</returns>
        public static decimal? ToNullableDecimal(object operand)
        {
            return ToNullableDecimal(operand, null);
        }

        /// <summary>
        /// Returns a Nullable&lt;decimal&gt; casted from a compatible data type.
        /// </summary>
        /// <param name="operand">The value that should be cast to a decimal.</param>
        /// <param name="default">The default value required if the value is empty.</param>
        /// <returns>The decimal representation of the value or the provided default value if the value is empty.</returns>
        public static decimal? ToNullableDecimal(object operand, decimal? @default)
        {
            var result = @default;

            if (operand != null && operand != Value && !string.IsNullOrWhiteSpace(Convert.ToString(operand)))
            {
                // Strings are parsed with the current culture. Doubles outside decimal's range
                // throw OverflowException.
                result = Convert.ToDecimal(operand);
            }

            return result;
        }

        /// <summary>
        /// Returns a string value casted from a compatible data type.
        /// </summary>
        /// <param name="operand">The value that should be cast to a string.</param>
        /// <returns>The string representation of the value or an empty string if the value is empty.</returns>
        public static string ToString(object operand)
        {
            // Null, DBNull and blank text all give an empty string.
            return ToString(operand, string.Empty);
        }

        /// <summary>
        /// Returns a string value casted from a compatible data type.
        /// </summary>
        /// <param name="operand">The value that should be cast to a string.</param>
        /// <param name="default">The default value required if the value is empty.</param>
        /// <returns>The string representation of the value or the provided default value if the value is empty.</returns>
        public static string ToString(object operand, string @default)
        {
            var result = @default;

            // Whitespace-only text returns the default, not the original whitespace.
            if (operand != null && operand != Value && !string.IsNullOrWhiteSpace(Convert.ToString(operand)))
            {
                // Formats with the current culture, so numbers and dates render in its style.
                result = Convert.ToString(operand);
            }

            return result;
        }
    }
}
