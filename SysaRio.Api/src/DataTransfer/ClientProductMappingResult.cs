/*
 * Returned form of a general product mapping, linking a ProductId to a client's product name or
 * identity under the client product mapping namespace.
 */
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using static SysaRio.Api.Helpers.Namespaces;

namespace SysaRio.Api.DataTransfer
{
	[DataContract(Name = "ClientProductMapping", Namespace = ClientProductMappings.ClientProductMapping)]
	public class ClientProductMappingResult
	{
		[DataMember]
        public int Id { get; set; }

        [DataMember]
        public int ProductId { get; set; }

        [DataMember]
        public string ClientProductName { get; set; }

        [DataMember]
        public string ClientIdentity { get; set; }

	}
}
