/*
 * Returned form of a location: the request fields plus the stored Id.
 */
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using static SysaRio.Api.Helpers.Namespaces;

namespace SysaRio.Api.DataTransfer
{
    [DataContract(Name = "Location", Namespace = Locations.Location)]
    public class LocationResult : LocationRequest
    {

		[DataMember]
		public int Id { get; set; }

	}
}
