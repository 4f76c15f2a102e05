/*
 * Second returned form of a doctor, under contract name Doctor_v2, that exposes the active state
 * as Enabled instead of IsActive.
 */
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using static SysaRio.Api.Helpers.Namespaces;

namespace SysaRio.Api.DataTransfer
{
	[DataContract(Name ="Doctor_v2", Namespace = Doctors.Doctor)]
	public class DoctorResult_v2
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
		public bool Enabled { get; set; }
	}

}
