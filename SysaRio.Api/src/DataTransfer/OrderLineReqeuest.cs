using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using TelmeNix.ComponentModel.DataAnnotations;
using SysaRio.Api.ServiceModel.Channels;
using static SysaRio.Api.Helpers.Namespaces;

namespace SysaRio.Api.DataTransfer
{
    /// <summary>
    /// Each line names a product through exactly one of Upc or ExplicitConfiguration, plus an eye.
    /// </summary>
    [DataContract(Namespace = OrderLines.OrderLine)]
    public class OrderLineReqeuest : BasicRequest
    {
        /// <summary>
        /// The ID of an contact lens product that is in the SysaRio contact lens product catalog.  This will 
        /// uniquely determine the special order to use for the order line.  [Mutually exclusive with ExplicitConfiguration]
        /// </summary>
        [DataMember]
        [StringLength(12, MinimumLength = 12, ErrorMessage = "The {0} field must be exactly 12 digits long")]
        public string Upc { get; set; }

        /// <summary>
        /// This is the explcitly defined contact lens configuration to evaluate for a possible standing or special order.  [Mutually exclusive with Upc]
        /// </summary>
        [DataMember]
        public ExplicitConfiguration ExplicitConfiguration { get; set; }

        /// <summary>
        /// The retail quantity value corresponding to to the desired amount of contact lens boxes ordered [Required]
        /// </summary>
        [DataMember]
        [Required]
        [GreaterThan(0)]
        public short QuantityOrdered { get; set; }

        /// <summary>
        /// A unit value corresponding to the client's wholesale price for a single box of a contact lens
        /// </summary>
        [DataMember]
        [GreaterThanOrEqual(0D)]
        [MaximumPrecision(2)]
        public decimal UnitCost { get; set; }

        /// <summary>
        /// A unit value corresponding to the client's retail price for a single box of a contact lens
        /// </summary>
        [DataMember]
        [GreaterThanOrEqual(0D)]
        [MaximumPrecision(2)]
        public decimal UnitPrice { get; set; }

        /// <summary>
        /// Reference carries no length or format rule.
        /// </summary>
        [DataMember]
        public string Reference { get; set; }

        /// <summary>
        /// Indicates the left-or-right, OD-or-OS, eye in which the configuration pertains
        /// </summary>
        [DataMember]
        [Required]
        public string Oculus { get; set; }

        /// <summary>
        /// The ExplicitConfiguration's own rules are not called from here; this method checks only
        /// its presence.
        /// </summary>
        public override IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            if (string.IsNullOrWhiteSpace(this.Upc) && this.ExplicitConfiguration == null)
            {
                yield return new ValidationResult("Upc and ExplicitConfiguration fields cannot both be blank");
            }

            if (!string.IsNullOrWhiteSpace(this.Upc) && this.ExplicitConfiguration != null)
            {
                yield return new ValidationResult("Upc and ExplicitConfiguration are mutually exclusive fields");
            }

            // The comparison ignores case, so "od" is accepted; a null Oculus becomes an empty
            // string and fails with the message below.
            var oculus = (this.Oculus ?? string.Empty).ToUpper();
            switch (oculus)
            {
                case "OD" /* right eye */:
                case "OS" /* left eye */:
                    break;
                default:
                    yield return new ValidationResult("The field Oculus must be either \"OD\" (right eye) or \"OS\" (left eye)");
                    break;
            }
        }
    }
}
