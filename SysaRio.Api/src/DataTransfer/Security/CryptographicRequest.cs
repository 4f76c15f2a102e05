/*
 * Cryptographic request carrying a required Value, an optional cipher phrase and a UrlEncoded flag
 * that is false when omitted.
 */
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;
using SysaRio.Api.ServiceModel.Channels;

namespace SysaRio.Api.DataTransfer.Security {
  [DataContract]
  public class CryptographicRequest : BasicRequest {
    [Required][DataMember] public string Value { get; set; }
    [DataMember] public string CipherPhrase { get; set; }
    [DataMember] public bool UrlEncoded { get; set; }
  }
}
