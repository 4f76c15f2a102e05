using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;
using SysaRio.Api.ServiceModel.Channels;
using TelmeNix.ComponentModel.DataAnnotations;
using static SysaRio.Api.Helpers.Namespaces;

namespace SysaRio.Api.DataTransfer
{
    [DataContract(Namespace = Orders.Order)]
    public class OrderHeaderRequest : BasicRequest
    {
        /// <summary>
        /// Id is internal and not a DataMember, so clients can neither send nor read it.
        /// </summary>
        internal int Id { get; set; }

        /// <summary>
        /// A null PatientId passes GreaterThan, while zero fails.
        /// </summary>
        [DataMember]
        [GreaterThan(0)]
        public int? PatientId { get; set; }

        /// <summary>
        /// [Required] This is the SysaRio account number of the customer who will be scheduled to be invoiced / billed
        /// </summary>
        [DataMember]
        [GreaterThan(0)]
        public int OriginatingAccountNumber { get; set; }

        /// <summary>
        /// [Optional] This is the account number of the SysaRio customer who is intended to be the recipient of the order shipment.  If not specified, the originating account number is assumed; setting this property to 0 (zero) forces null to be persisted
        /// to the database via stored procedure.
        /// </summary>
        [DataMember]
        [GreaterThan(0)]
        public int? RecipientAccountNumber { get; set; }

        /// <summary>
        /// [Optional] This is the client's internal reference for this order
        /// </summary>
        [DataMember]
        public string Reference { get; set; }

        [DataMember]
        [GreaterThan(0)]
        public int EmployeeId { get; set; }

        /// <summary>
        /// ShippingMethodId must be a positive value.
        /// </summary>
        [DataMember]
        [GreaterThan(0)]
        public int ShippingMethodId { get; set; }

        /// <summary>
        /// Required on a bool never fails, because a missing value deserializes as false.
        /// </summary>
        [DataMember]
        [Required]
        public bool IsShipToPatient { get; set; }
    }
}
