/*
 * Returned form of a contact lens product mapping: the stored Id, the catalog product id and the
 * client name or identity it maps to, under the mapping namespace.
 */
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using static SysaRio.Api.Helpers.Namespaces;

namespace SysaRio.Api.DataTransfer
{
    [DataContract(Name = "ClientContactLensProductMappingResult", Namespace = ClientProductMappings.ClientContactLensProductMapping)]
    public class ClientContactLensProductMappingResult
    {
        [DataMember]
		public int Id { get; set; }

		[DataMember]
		public int ContactLensProductId { get; set; }

		[DataMember]
		public string ClientProductName { get; set; }

		[DataMember]
		public string ClientIdentity { get; set; }

    }
}
