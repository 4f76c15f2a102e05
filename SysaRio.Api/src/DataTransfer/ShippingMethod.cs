/*
 * Shipping method records: the request carries an identifier and two prices, and
 * ShippingMethodResult adds the stored Id.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using SysaRio.Api.ServiceModel.Channels;

namespace SysaRio.Api.DataTransfer {
  [DataContract(Name = "ShippingMethod", Namespace = "http://sysario.telmenix.com/api/ShippingMethods/ShippingMethod")]
  public class ShippingMethodRequest : BasicRequest {
    /// <summary>
    /// Null, empty and whitespace-only identifiers all fail validation, while omitted prices simply
    /// arrive as 0.
    /// </summary>
    [Required(AllowEmptyStrings = false)][DataMember] public string MyShippingMethodId { get; set; }
    [DataMember] public decimal ShipToLocationPrice { get; set; }
    [DataMember] public decimal ShipToPatientPrice { get; set; }
  }

  [DataContract(Name = "ShippingMethod", Namespace = "http://sysario.telmenix.com/api/ShippingMethods/ShippingMethod")]
  public class ShippingMethodResult : ShippingMethodRequest {
    [DataMember] public int Id { get; set; }
  }
}
