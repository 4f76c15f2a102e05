/*
 * Request to create or update a doctor, with a required short name and client identity. Enabled
 * and IsActive serialize the same value under two names.
 */
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;
using SysaRio.Api.ServiceModel.Channels;
using static SysaRio.Api.Helpers.Namespaces;

namespace SysaRio.Api.DataTransfer
{
	[DataContract(Name = "Doctor", Namespace = Doctors.Doctor)]
	public class DoctorRequest : BasicRequest
	{
		[DataMember]
		public int? PersonId { get; set; }
		
		[DataMember]
		[Required(AllowEmptyStrings = false)]
		public string ShortName { get; set; }

		[DataMember]
		[Required(AllowEmptyStrings = false)]
		public string ClientIdentity { get; set; }

		[DataMember]
		public bool Enabled { get; set; }

		/// <summary>
		/// Reads and writes Enabled, so both members always carry the same value; on input,
		/// whichever member is deserialized last wins.
		/// </summary>
		[DataMember]
		public bool IsActive 
		{
			get
			{
				return this.Enabled;
			}
			set
			{
				this.Enabled = value;
			}
		}
	}

}
