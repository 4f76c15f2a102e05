/*
 * Authentication request carrying required hash text, an optional cipher phrase and a UrlEncoded
 * flag that is false when omitted.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using SysaRio.Api.ServiceModel.Channels;

namespace SysaRio.Api.DataTransfer.Security {
  [DataContract]
  public class AuthenticationRequest : BasicRequest {
    [Required]           [DataMember] public string Base64HashBytes { get; set; }
    [DataMember] public string CipherPhrase { get; set; }
    [DataMember] public bool UrlEncoded { get; set; }
  }
}
