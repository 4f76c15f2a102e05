/*
 * Pairs the master contact lens catalog with an optional client-specific view of it.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using static SysaRio.Api.Helpers.Namespaces;

namespace SysaRio.Api.DataTransfer
{

	[DataContract(Name = "ContactLensProductCatalog")]
	public class ContactLensProductCatalogResult
	{

		/// <summary>
		/// Serialized even when null.
		/// </summary>
		[DataMember(EmitDefaultValue = true)]
		public IEnumerable<ContactLensProductResult> MasterCatalog { get; set; }
		
		/// <summary>
		/// Left out of the output when null.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		public IEnumerable<ClientContactLensProductResult> ClientMasterCatalog { get; set; }
	}
}
