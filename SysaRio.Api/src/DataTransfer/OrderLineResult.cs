/*
 * Returned form of an order line: the request fields plus its Id and how many units were
 * backordered, cancelled, returned and shipped.
 */
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using static SysaRio.Api.Helpers.Namespaces;

namespace SysaRio.Api.DataTransfer
{
    [DataContract(Name = "OrderLine", Namespace = OrderLines.OrderLine)]
    public class OrderLineResult : OrderLineReqeuest
    {
        /// <summary>
        /// The identifier for the order line being returned
        /// </summary>
        [DataMember]
        public int Id { get; set; }
        /// <summary>
        /// These counts are int, while QuantityOrdered is short.
        /// </summary>
        [DataMember]
        public int QuantityBackordered { get; set; }
        [DataMember]
        public int QuantityCancelled { get; set; }
        [DataMember]
        public int QuantityReturned { get; set; }
        [DataMember]
        public int QuantityShipped { get; set; }
    }
}
