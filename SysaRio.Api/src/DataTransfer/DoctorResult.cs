/*
 * Returned form of a doctor under the same contract name as the request, exposing the active state
 * only as IsActive.
 */
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using static SysaRio.Api.Helpers.Namespaces;

namespace SysaRio.Api.DataTransfer
{
	[DataContract(Name = "Doctor", Namespace = Doctors.Doctor)]
	public class DoctorResult
	{
		[DataMember]
		public int Id { get; set; }
		
		[DataMember]
		public int? PersonId { get; set; }
		
		[DataMember]
		public string ShortName { get; set; }

		[DataMember]
		public string ClientIdentity { get; set; }

		[DataMember]
		public bool IsActive { get; set; }
	}

}
