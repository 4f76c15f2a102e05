/*
 * Response shape: StatusCode is emitted even when 0, while the message, result, status group and
 * details are left out when null.
 */
using System.Runtime.Serialization;

namespace SysaRio.Api.ServiceModel.Channels {
  public interface IBasicResponse {
    [DataMember(EmitDefaultValue = false)]
    string Message { get; set; }
    [DataMember(EmitDefaultValue = false)]
    object Result { get; set; }
    [DataMember]
    int StatusCode { get; set; }
    [DataMember(EmitDefaultValue = false)]
    string StatusGroup { get; set; }

    [DataMember(EmitDefaultValue = false)]
    object[] Details { get; set; }
  }
}
