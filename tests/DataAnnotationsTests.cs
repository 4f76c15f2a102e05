/*
 * Checks TelmeNix validation attributes on single values, then the deep validation that walks an
 * object graph. Outer and Inner refer to each other, so the deep test also shows that a cycle
 * gives each message once and that only DataMember properties are followed.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.Serialization;
using DevTrends.WCFDataAnnotations;
using TelmeNix.ComponentModel.DataAnnotations;
using TelmeNix.ComponentModel.DataAnnotations.Extensions;
using Xunit;

namespace PribeTia.Tests
{
    public class DataAnnotationsTests
    {
        [Fact]
        public void AttributesCheckLimitsAndPrecision()
        {
            // GreaterThan is strict: the limit 0 fails, while 0.0001 passes.
            Assert.False(new GreaterThanAttribute(0).IsValid(0));
            Assert.True(new GreaterThanAttribute(0).IsValid(0.0001m));
            Assert.True(new GreaterThanOrEqualAttribute(0).IsValid(0));
            Assert.False(new LessThanAttribute(0D).IsValid(0));
            Assert.True(new LessThanOrEqualAttribute(180).IsValid(180));
            Assert.False(new LessThanOrEqualAttribute(180).IsValid(181));
            // FixedPrecision goes by the decimal's scale: -1.50m keeps two fraction digits and
            // passes, while 1.5m has one and fails.
            Assert.True(new FixedPrecisionAttribute(2).IsValid(-1.50m));
            Assert.False(new FixedPrecisionAttribute(2).IsValid(1.5m));
            Assert.False(new MaximumPrecisionAttribute(2).IsValid(8.655m));
            Assert.False(new MaximumAccuracyAttribute(4).IsValid(12345m));
            Assert.False(new NonZeroAttribute().IsValid("0.00"));
            Assert.False(new NonZeroAttribute().IsValid("abc"));
            Assert.True(new NonZeroAttribute().IsValid(null));
            // The field name passed in does not appear in the message.
            Assert.Equal("The value has to be greater than 0.", new GreaterThanAttribute(0).FormatErrorMessage("Axis"));
            Assert.Equal("The value has to have 2 digits in the fraction.", new FixedPrecisionAttribute(2).FormatErrorMessage("Cylinder"));
        }

        [DataContract]
        public class Inner : IValidatableObject
        {
            [DataMember] [NonZero] public decimal Count { get; set; }
            [DataMember] public Outer Parent { get; set; }
            public System.Collections.Generic.IEnumerable<ValidationResult> Validate(ValidationContext context)
            {
                // Every Inner that validation reaches adds this result, whatever its values.
                yield return new ValidationResult("inner rule");
            }
        }

        [DataContract]
        public class Outer
        {
            [DataMember] [GreaterThan(0)] public int Axis { get; set; }
            [DataMember] public Inner Child { get; set; }
            /// <summary>
            /// Without DataMember this Inner is not visited; if it were, its two failures would
            /// make five messages.
            /// </summary>
            public Inner NotAMember { get; set; }
        }

        [Fact]
        public void DeepValidationFollowsDataMembersOnly()
        {
            var operand = new Outer { Axis = 0, Child = new Inner(), NotAMember = new Inner() };
            operand.Child.Parent = operand;
            // Gives three messages: Axis 0 fails GreaterThan(0), Child.Count 0 fails NonZero, and
            // Child adds "inner rule". Child.Parent leads back to operand without repeating the
            // Axis message.
            var messages = new DataAnnotationsObjectValidator().Validate(operand, true).Select(r => r.ErrorMessage).ToArray();
            Assert.Equal(3, messages.Length);
            Assert.Contains("The value has to be greater than 0.", messages);
            Assert.Contains("The value may not be 0.", messages);
            Assert.Contains("inner rule", messages);
            Assert.Empty(new DataAnnotationsObjectValidator().Validate(null, true));
        }
    }
}
