/*
 * Describes one master-catalog contact lens product: its identity, links to related products,
 * classification ids, lens-type flags and the period it is available.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace SysaRio.Api.DataTransfer
{
	[DataContract(Name = "ContactLensProduct")]
	public class ContactLensProductResult
	{
		[DataMember]
		public int Id { get; set; }

		[DataMember]
		public string Name { get; set; }

		/// <summary>
		/// Nullable: null means no parent product is linked.
		/// </summary>
		[DataMember]
		public int? ParentId { get; set; }

		/// <summary>
		/// Points to another product's Id; IsTrial marks the product itself.
		/// </summary>
		[DataMember]
		public int? TrialContactLensProductId { get; set; }

		[DataMember]
		public bool IsTrial { get; set; }
		
		[DataMember]
		public int? SupplierId { get; set; }
		
		[DataMember]
		public int ManufacturerId { get; set; }
		
		[DataMember]
		public int ContactLensProductCategoryId { get; set; }
		
		[DataMember]
		public int ModalityId { get; set; }
		
		[DataMember]
		public int MaterialId { get; set; }

		[DataMember]
		public bool IsMadeToOrder { get; set; }

        [DataMember]
        public bool IsToric { get; set; }
        
        [DataMember]
        public bool IsMultifocal { get; set; }
		
		[DataMember]
		public bool IsCosmetic { get; set; }

        [DataMember]
        public bool Enabled { get; set; }
		
		/// <summary>
		/// Both dates are nullable, so a product may have no start date, no end date, or neither.
		/// </summary>
		[DataMember]
		public DateTimeOffset? DateAvailable { get; set; }

		[DataMember]
		public DateTimeOffset? DateDiscontinued { get; set; }

	}
}
