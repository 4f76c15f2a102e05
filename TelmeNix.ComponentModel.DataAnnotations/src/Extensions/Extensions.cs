using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.Serialization;
using DevTrends.WCFDataAnnotations;

namespace TelmeNix.ComponentModel.DataAnnotations.Extensions
{
    /// <summary>
    /// Extension methods for the DevTrends WCF DataAnnotations ObjectValidator that adds an option to
    /// deeply validate a hierarchy of objects while respecting that only properties tagged with DataMemberAttribute
    /// are candidates for being validated recursively.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Performs object validation on <paramref name="operand"/>, following data annotations validation attributes defined on it and validating
        /// <paramref name="operand"/> itself if it implements the IValidatableObject.
        /// If <paramref name="deepValidation"/> is set to true, the property values of <paramref name="operand"/> will be recursively validated, but only
        /// for properties tagged with the DataMemberAttribute attribute.
        /// </summary>
        /// <param name="validator">The validator instance.</param>
        /// <param name="operand">The operand to validate.</param>
        /// <param name="deepValidation">true to perform validation of the property values of operand, as well (only for properties tagged with the DataMemberAttribute), otherwise false.</param>
        /// <returns>A collection that holds the results of the validation. The result is an empty collection if operand is valid.</returns>
        /// <remarks>
        /// Without deep validation, the validation is delegated to <paramref name="validator"/>. With deep validation,
        /// the whole hierarchy of objects is validated recursively and all the individual test results are collected.
        /// </remarks>
        public static IEnumerable<ValidationResult> Validate(this DataAnnotationsObjectValidator validator, Object operand, Boolean deepValidation)
        {
            // A null operand produces an empty result whatever the deepValidation flag is.
            IEnumerable<ValidationResult> results = Enumerable.Empty<ValidationResult>();

            if (operand != null)
            {
                if (deepValidation == false)
                {
                    // Shallow validation is handed entirely to the DevTrends validator.
                    results = validator.Validate(operand);
                }
                else
                {
                    // Deep validation does not go through validator; the operand goes into the
                    // recursive walk below.
                    results = Extensions.Validate(new Object[] { operand }, new List<Object> { operand });
                }
            }

            // The lazy query chain is materialised here, so property getters and IsValid calls all
            // run inside this call.
            return results.ToArray();
        }

        /// <summary>
        /// Performs object validation on <paramref name="operands"/>, following data annotations validation attributes
        /// defined on their properties, recursively validating the values of properties tagged with DataMemberAttribute
        /// and validating operands that implement IValidatableObject.
        /// </summary>
        /// <param name="operands">The collection of operands to validate.</param>
        /// <param name="visited">The objects that the walk has already reached.</param>
        /// <returns>A collection that holds the results of the validation. The result is an empty collection if all operands are valid.</returns>
        /// <remarks>
        /// Each IValidatableObject instance is validated with its own, locally created ValidationContext instance.
        /// </remarks>
        private static IEnumerable<ValidationResult> Validate(IEnumerable<Object> operands, List<Object> visited)
        {
            // The empty result ends the recursion once a level has no values left.
            IEnumerable<ValidationResult> results = Enumerable.Empty<ValidationResult>();

            // A null sequence is treated as empty. A null element still reaches
            // TypeDescriptor.GetProperties, and null values from data members are passed down to
            // the next level.
            if ((operands ?? new Object[] { }).Count() > 0)
            {
                /* 1: collect all the property values on the current instance; an object already reached is walked once only */
                IEnumerable<object> values = (from o in
                                                  (from o in operands from property in TypeDescriptor.GetProperties(o).Cast<PropertyDescriptor>() select new { o, property })
                                              where (from attribute in o.property.Attributes.OfType<DataMemberAttribute>() select attribute).Count() == 1
                                              select o.property.GetValue(o.o))
                                              .Where(value => value == null || !visited.Any(seen => ReferenceEquals(seen, value))).ToArray();
                visited.AddRange(values);

                /* handle all attributes that define rules */
                results = (from o in
                               (from input in operands
                                from property in TypeDescriptor.GetProperties(input).Cast<PropertyDescriptor>()
                                from attribute in property.Attributes.OfType<ValidationAttribute>()
                                select new { input, property, attribute })
                           where (o.attribute.IsValid(o.property.GetValue(o.input)) == false)
                           select new ValidationResult(o.attribute.FormatErrorMessage(o.property.Name))).Union(Validate(values, visited));

                /* 
                 * apply validation to inner instances, if the inner instance implements IValidatableObject. In the case of deep validation,
                 * the IValidatableObject instance will receive its own instance of ValidationContext. This is so to have an instance to store state
                 * for the current validation being performed on the individual IValidatableObject instance, rather than the same instance being populated
                 * several times by different instances of IValidatableObject.
                 */
                foreach (Object value in operands)
                {
                    IValidatableObject customValidatableObject = null;

                    if ((customValidatableObject = (value as IValidatableObject)) != null)
                    {
                        // Each object gets its own context, so state set by one Validate call is
                        // not shared with others.
                        ValidationContext validationContext = new ValidationContext(customValidatableObject, null, null);
                        // Union removes duplicates by ValidationResult equality, which is by
                        // reference, so identical messages from different objects are all kept.
                        results = results.Union(customValidatableObject.Validate(validationContext));
                    }
                }
            }

            return results;
        }
    }
}
