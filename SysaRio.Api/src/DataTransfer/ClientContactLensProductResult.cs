/*
 * Per-client settings for one catalog contact lens product: whether it is enabled, which order
 * kinds it is allowed for and whether it is currently available to order.
 */
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace SysaRio.Api.DataTransfer
{
	[DataContract(Name = "ClientContactLensProduct")]
	public class ClientContactLensProductResult
	{
        [DataMember]
        public int Id { get; set; }

		[DataMember]
		public int ClientId { get; set; }

		[DataMember]
		public int ContactLensProductId { get; set; }

		[DataMember]
		public bool Enabled { get; set; }
		
		[DataMember]
		public bool AllowForPatientOrders { get; set; }
		
		[DataMember]
		public bool AllowForInventoryOrders { get; set; }
		
		[DataMember]
		public bool AllowForWebOrders { get; set; }

		[DataMember]
		public bool AvailableToOrder { get; set; }
	}
}
