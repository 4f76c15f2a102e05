/*
 * Carries an address sent to the API as a data contract: optional type and country codes, a
 * shipping flag and free-text lines. Validate only checks how many lines were given.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using TelmeNix.ComponentModel.DataAnnotations;
using SysaRio.Api.ServiceModel.Channels;
using static SysaRio.Api.Helpers.Namespaces;

namespace SysaRio.Api.DataTransfer
{
	[DataContract(Name = "Address", Namespace = Addresses.Address)]
	public class AddressRequest : BasicRequest
	{
		[DataMember]
		public int? AddressTypeId { get; set; }

		[DataMember]
		public int? CountryCode { get; set; }

		[DataMember]
		public bool IsShipping { get; set; }

		[DataMember]
		public string[] Lines { get; set; }

		public override IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
		{
			if (this.Lines == null || this.Lines.Length == 0)
			{
				yield return new ValidationResult("No lines were specified");
			}

			// Null is already reported above, so this check skips it. An empty array fails both
			// checks and yields two results. For example, 1 or 7 lines fail here and 2 to 6 pass.
			if(this.Lines != null && (this.Lines.Length < 2 || this.Lines.Length > 6))
			{
				yield return new ValidationResult("Must have between 2 and 6 lines");
			}
		}
	}
}
