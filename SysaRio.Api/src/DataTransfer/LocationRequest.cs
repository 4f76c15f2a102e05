/*
 * Request to create or update a location, with a required name, an account number, dates and a
 * type.
 */
using System;
using System.Runtime.CompilerServices;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using SysaRio.Api.ServiceModel.Channels;
using static SysaRio.Api.Helpers.Namespaces;

namespace SysaRio.Api.DataTransfer
{
	[DataContract(Name = "Location", Namespace = Locations.Location)]
    public class LocationRequest : BasicRequest
	{
        [DataMember]
        public string ClientIdentity { get; set; }

        /// <summary>
        /// Rejects null, empty or whitespace-only names.
        /// </summary>
        [DataMember]
		[Required(AllowEmptyStrings = false)]
        public string Name { get; set; }

        [DataMember]
        public int AccountNumber { get; set; }

		/// <summary>
		/// DateStarted is not nullable and holds DateTime.MinValue when absent. DateOpened and
		/// DateClosed may be null.
		/// </summary>
		[DataMember]
		public DateTime DateStarted { get; set; }

        [DataMember]
        public DateTime? DateOpened { get; set; }

        [DataMember]
        public DateTime? DateClosed { get; set; }

        [DataMember]
        public int LocationTypeId { get; set; }
	}
}
