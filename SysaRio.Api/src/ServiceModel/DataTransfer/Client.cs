/*
 * Client records: ClientRequest requires a non-blank Name and may point to a parent client through
 * ParentId, and ClientResult adds the stored Id.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using SysaRio.Api.ServiceModel.Channels;

namespace SysaRio.Api.ServiceModel.DataTransfer {
  [DataContract(Name = "Client", Namespace = "http://sysario.telmenix.com/api/Clients/Client")]
  public class ClientRequest : BasicRequest {
    [DataMember] [Required(AllowEmptyStrings = false)] public string Name { get; set; }
    [DataMember] public int AccountNumber                          { get; set; }
    /// <summary>
    /// Neither nullable nor Required, so an omitted date arrives as DateTime.MinValue instead of
    /// failing validation.
    /// </summary>
    [DataMember] public DateTime DateStarted                       { get; set; }
    [DataMember] public int? ParentId                              { get; set; }
  }

  [DataContract(Name = "Client", Namespace = "http://sysario.telmenix.com/api/Clients/Client")]
  public class ClientResult : ClientRequest {
    [DataMember] public int Id { get; set; }
  }
}
