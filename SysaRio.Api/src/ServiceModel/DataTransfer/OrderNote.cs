/*
 * Order notes: the request carries optional content, type and person, and OrderNoteResult, which
 * does not derive from BasicRequest, returns the stored note with its creation date.
 */
using System;
using System.Runtime.Serialization;
using SysaRio.Api.ServiceModel.Channels;

namespace SysaRio.Api.ServiceModel.DataTransfer {
  [DataContract(Name = "OrderNote", Namespace = "http://sysario.telmenix.com/api/OrderNotes/OrderNote")]
  public class OrderNoteRequest : BasicRequest {
    [DataMember] public string Content { get; set; }
    [DataMember] public byte? NoteTypeId { get; set; }
    [DataMember] public int? PersonId { get; set; }
  }


  [DataContract(Name = "OrderNote", Namespace = "http://sysario.telmenix.com/api/OrderNotes/OrderNote")]
  public class OrderNoteResult {
    [DataMember] public int Id { get; set; }
    [DataMember] public string Content { get; set; }
    [DataMember] public DateTime DateCreated { get; set; }
    /// <summary>
    /// Non-nullable here though optional in the request, so results always emit a value, which is 0
    /// when unset.
    /// </summary>
    [DataMember] public byte NoteTypeId { get; set; }
    [DataMember] public int PersonId { get; set; }
  }

}
