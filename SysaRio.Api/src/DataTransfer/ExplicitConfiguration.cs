/*
 * Describes one contact lens configuration that is given explicitly rather than by code, along
 * with the client product it belongs to. Attribute rules bound each lens value, and Validate
 * requires exactly one of ClientProductName and ClientIdentity.
 */
using TelmeNix.ComponentModel.DataAnnotations;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using static SysaRio.Api.Helpers.Namespaces;

namespace SysaRio.Api.DataTransfer
{
    [DataContract(Namespace = ProductConfigurations.ExplicitConfiguration)]
    public class ExplicitConfiguration : IValidatableObject
    {
        [DataMember]
        public string ClientProductName { get; set; }

        [DataMember]
        public string ClientIdentity { get; set; }

        /// <summary>
        /// Required never fails on a non-nullable decimal, because a value type is never null. The
        /// GreaterThan(0) rule is what rejects a missing or zero value, which arrives as 0.
        /// </summary>
        [DataMember]
        [Required]
        [GreaterThan(0)]
        [MaximumAccuracy(4)]
        [MaximumPrecision(2)]
        public decimal BaseCurve { get; set; }

        [DataMember]
        [Required]
        [GreaterThan(0)]
        [MaximumAccuracy(4)]
        [MaximumPrecision(2)]
        public decimal Diameter { get; set; }

        /// <summary>
        /// Sphere has no sign rule, so negative, zero and positive powers all pass.
        /// </summary>
        [DataMember]
        [Required]
        [MaximumAccuracy(4)]
        [MaximumPrecision(2)]
        public decimal Sphere { get; set; }

        /// <summary>
        /// Optional; when given it must be negative, for example -0.75 passes and 0.75 fails.
        /// </summary>
        [DataMember]
        [LessThan(0D)]
        [MaximumAccuracy(4)]
        [FixedPrecision(2)]
        public decimal? Cylinder { get; set; }

        /// <summary>
        /// Optional; when given it must be between 1 and 180 inclusive.
        /// </summary>
        [DataMember]
        [GreaterThan(0)]
        [LessThanOrEqual(180)]
        [MaximumAccuracy(3)]
        public int? Axis { get; set; }

        /// <summary>
        /// Optional; when given it must be above zero.
        /// </summary>
        [DataMember]
        [GreaterThan(0D)]
        [MaximumAccuracy(3)]
        [FixedPrecision(2)]
        public decimal? AddPower { get; set; }

        [DataMember]
        public string AddPowerName { get; set; }

        [DataMember]
        public string Color { get; set; }
        
        [DataMember]
        public string MultifocalName { get; set; }


        #region IValidatableObject interface

        /// <summary>
        /// The two checks cover both-blank and both-filled, so exactly one of the two fields must
        /// be non-blank. Whitespace-only values count as blank.
        /// </summary>
        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            if (string.IsNullOrWhiteSpace(this.ClientProductName) && string.IsNullOrWhiteSpace(this.ClientIdentity))
            {
                yield return new ValidationResult("ProductName and ClientProductId fields cannot both be blank");
            }

            if (!string.IsNullOrWhiteSpace(this.ClientProductName) && !string.IsNullOrWhiteSpace(this.ClientIdentity))
            {
                yield return new ValidationResult("ProductName and ClientProductId are mutually exclusive fields");
            }
        }

        #endregion
    }
}
