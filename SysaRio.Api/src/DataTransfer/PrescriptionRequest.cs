/*
 * Prescription requests for one eye: the item is identified either by a 12-character Upc or by an
 * ExplicitConfiguration, and Validate requires exactly one of them and an Oculus value naming an
 * eye.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using SysaRio.Api.ServiceModel.Channels;

namespace SysaRio.Api.DataTransfer {
  [DataContract(Namespace = "http://sysario.telmenix.com/api/Prescriptions/Prescription")]
  public class PrescriptionRequest : BasicRequest {
    [DataMember] public int? ExmaId      { get; set; }
    [DataMember]     [StringLength(12, MinimumLength=12, ErrorMessage = "The {0} field must be exactly 12 digits long")] public string Upc { get; set; }
    [DataMember] public ExplicitConfiguration ExplicitConfiguration { get; set; }
    [Required]   [DataMember] public string Oculus { get; set; }

    public override IEnumerable<ValidationResult> Validate(ValidationContext validationContext) {
      // A Upc of only spaces counts as blank, so it neither satisfies this check nor conflicts
      // with an ExplicitConfiguration below.
      if ((Upc == null || Upc.Trim() == "") && ExplicitConfiguration == null)
        yield return new ValidationResult("Upc and ExplicitConfiguration fields cannot both be blank");
      if ((Upc != null && Upc.Trim() != "") && ExplicitConfiguration != null)
        yield return new ValidationResult("Upc and ExplicitConfiguration are mutually exclusive fields");
      // The comparison ignores case through ToUpper, so "od" and "Os" pass.
      if (Oculus.ToUpper() != "OD" && Oculus.ToUpper() != "OS")
        yield return new ValidationResult("The Oculus field must be either \"OD\" (right eye) or \"OS\" (left eye)");
    }
  }
}
