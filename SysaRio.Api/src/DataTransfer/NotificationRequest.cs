/*
 * Request to send a notification with a required subject and body and three optional recipient
 * lists.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using SysaRio.Api.ServiceModel.Channels;
using static SysaRio.Api.Helpers.Namespaces;

namespace SysaRio.Api.DataTransfer
{
	[DataContract(Namespace = Notifications.Notification)]
	public class NotificationRequest : BasicRequest
	{
		[DataMember]
		[Required]
		public string Subject { get; set; }

		[DataMember]
		[Required]
		public string Body { get; set; }

		/// <summary>
		/// The To, CC and Bcc arrays are each optional and carry no count or required rule of their
		/// own.
		/// </summary>
		[DataMember]
		public NotificationRecipient[] RcptTo { get; set; }

		[DataMember]
		public NotificationRecipient[] RcptCC { get; set; }

		[DataMember]
		public NotificationRecipient[] RcptBcc { get; set; }
}
}
