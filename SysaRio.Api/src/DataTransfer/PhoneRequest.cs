/*
 * Request to add or update a phone number, with an optional type, a preferred flag, a required
 * number and an optional note.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using SysaRio.Api.ServiceModel.Channels;
using static SysaRio.Api.Helpers.Namespaces;

namespace SysaRio.Api.DataTransfer
{
	[DataContract(Name = "Phone", Namespace = Phones.Phone)]
	public class PhoneRequest : BasicRequest
	{
		[DataMember]
		public int? PhoneTypeId { get; set; }
		
		[DataMember]
		public bool IsPreferred { get; set; }
		
		[DataMember]
		[Required]
		public string Number { get; set; }
		
		/// <summary>
		/// Left out of the output when null.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		public string Note { get; set; }

        /// <summary>
        /// Adds no checks of its own and returns the base result unchanged.
        /// </summary>
        public override IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            return base.Validate(validationContext);
        }
    }
}
