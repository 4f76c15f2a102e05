/*
 * Product records: ProductRequest holds a name, manufacturer and category ids and boolean feature
 * flags, and ProductResult adds the stored Id under the same contract name and namespace.
 */
using System.Runtime.Serialization;
using SysaRio.Api.ServiceModel.Channels;

namespace SysaRio.Api.DataTransfer {
  [DataContract(Name = "Product", Namespace = "http://sysario.telmenix.com/api/Products/Product")]
  public class ProductRequest : BasicRequest {
    [DataMember] public string Name { get; set; }
    /// <summary>
    /// There is no Required or range check, so an omitted id arrives as 0.
    /// </summary>
    [DataMember] public int ManufacturerId { get; set; }
    [DataMember] public int ProductCategoryId { get; set; }
    [DataMember] public bool IsMadeToOrder { get; set; }
    [DataMember] public bool IsToric { get; set; }
    [DataMember] public bool IsMultifocal { get; set; }
    [DataMember] public bool IsCosmetic { get; set; }
    [DataMember] public bool IsBlinkStabilize { get; set; }
  }

  [DataContract(Name = "Product", Namespace = "http://sysario.telmenix.com/api/Products/Product")]
  public class ProductResult : ProductRequest {
    [DataMember] public int Id { get; set; }
  }
}
