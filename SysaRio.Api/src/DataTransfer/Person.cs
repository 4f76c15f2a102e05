/*
 * Person records as sent and returned: PersonRequest checks the names and birth date through
 * attributes and adds Gender and date checks in Validate, and PersonResult adds the stored Id.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using SysaRio.Api.ServiceModel.Channels;

namespace SysaRio.Api.DataTransfer {
  [DataContract(Namespace = "http://sysario.telmenix.com/api/People/Person")]
  public class PersonRequest : BasicRequest {
    [Required]        [DataMember] public string FirstName    { get; set; }
    [DataMember]      public string MiddleName   { get; set; }
    [Required]        [DataMember] public string LastName     { get; set; }
    [Required]        [DataMember] public DateTime? DateOfBirth  { get; set; }
    [DataMember] public string EmailAddress { get; set; }
    [DataMember] public string Gender { get; set; }

    public override IEnumerable<ValidationResult> Validate(ValidationContext validationContext) {
      // Null becomes empty and whitespace is trimmed before matching, so null, "" and " M " pass
      // while "m" or "Male" fail, because the pattern is case-sensitive and allows at most one
      // letter.
      if (!Regex.IsMatch((Gender ?? string.Empty).Trim(), "^[FM]?$"))
        yield return new ValidationResult("The field Gender must be \"M\" (male), \"F\" (female), or blank (unspecified)");
      if (DateOfBirth == DateTime.MinValue) yield return new ValidationResult("The DateOfBirth field is required.");
    }

  }

  [DataContract(Name = "Person", Namespace = "http://sysario.telmenix.com/api/People/Person")]
  public class PersonResult : PersonRequest {
    [DataMember]      public int Id { get; set; }
  }
}
