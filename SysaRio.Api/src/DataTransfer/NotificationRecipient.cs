/*
 * One notification recipient: a required address and an optional display name, plus two flags that
 * are not part of the data contract.
 */
using TelmeNix.ComponentModel.DataAnnotations;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Net.Mail;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using static SysaRio.Api.Helpers.Namespaces;

namespace SysaRio.Api.DataTransfer
{
    [DataContract(Namespace = Notifications.NotificationRecipient)]
    public class NotificationRecipient : IValidatableObject
    {
        [DataMember]
        [Required]
        public string Address { get; set; }

        [DataMember]
        public string DisplayName { get; set; }
        
        /// <summary>
        /// No DataMember attribute, so the data contract serializer neither writes nor reads this
        /// flag or IsValid.
        /// </summary>
        public bool IsApproved { get; set; }
        
        public bool IsValid { get; set; }

        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
			return null;
        }
    }
}
