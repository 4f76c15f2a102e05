/*
 * Request to map a catalog contact lens product to a client's own product name or identity.
 * ProductId is a second serialized name for ContactLensProductId, and Validate requires at least
 * one client field.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using SysaRio.Api.ServiceModel.Channels;
using TelmeNix.ComponentModel.DataAnnotations;
using static SysaRio.Api.Helpers.Namespaces;

namespace SysaRio.Api.DataTransfer
{
    [DataContract(Name = "ClientContactLensProductMappingRequest", Namespace = ClientProductMappings.ClientContactLensProductMapping)]
    public class ClientContactLensProductMappingRequest : BasicRequest
    {
        [DataMember]
        [GreaterThan(0)]
        public int ContactLensProductId { get; set; }

        /// <summary>
        /// Reads and writes ContactLensProductId, so a request may send either name; if both
        /// arrive, whichever is deserialized last wins.
        /// </summary>
        [DataMember]
        [GreaterThan(0)]
        public int ProductId
        {
            get
            {
                return ContactLensProductId;
            }
            set
            {
                ContactLensProductId = value;
            }
        }

        [DataMember]
        public string ClientProductName { get; set; }

        [DataMember]
        public string ClientIdentity { get; set; }

        /// <summary>
        /// Only the case where both fields are blank fails; supplying both is accepted here, unlike
        /// ExplicitConfiguration.
        /// </summary>
        public override IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            if (string.IsNullOrWhiteSpace(this.ClientProductName) && string.IsNullOrWhiteSpace(this.ClientIdentity))
            {
                yield return new ValidationResult("ClientProductName and ClientIdentity fields cannot both be blank");
            }
        }

    }
}
