/*
 * Patient records exchanged with API callers: PatientRequest carries the fields a caller supplies,
 * and PatientResult adds the stored Id, with both sharing one data-contract namespace.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using SysaRio.Api.ServiceModel.Channels;

namespace SysaRio.Api.DataTransfer {
  /// <summary>
  /// DateStarted is nullable so that an omitted date is null and fails Required.
  /// </summary>
  [DataContract(Namespace = "http://sysario.telmenix.com/api/Patients/Patient")]
  public class PatientRequest : BasicRequest {
    /// <summary>
    /// Left out of serialized output when null, so a patient without this identifier has no such
    /// element at all.
    /// </summary>
    [DataMember(EmitDefaultValue = false)] public string MyPatientId { get; set; }
    [DataMember] public int? PersonId { get; set; }
    [Required] [DataMember] public DateTime? DateStarted { get; set; }
    [DataMember] public int? LocationId { get; set; }
  }

  [DataContract(Name = "Patient", Namespace = "http://sysario.telmenix.com/api/Patients/Patient")]
  public class PatientResult : PatientRequest {
    [DataMember] public int Id { get; set; }
  }
}
