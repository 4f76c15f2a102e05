/*
 * Request describing an exam: optional patient and doctor ids, the date performed, the exam type
 * and whether a trial product was given.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using SysaRio.Api.ServiceModel.Channels;
using TelmeNix.ComponentModel.DataAnnotations;
using static SysaRio.Api.Helpers.Namespaces;

namespace SysaRio.Api.DataTransfer
{
	[DataContract(Namespace = Exams.Exam)]
	public class ExamRequest : BasicRequest
	{
		[DataMember]
		public int? PatientId { get; set; }

		[DataMember]
		public int? DoctorId { get; set; }

		/// <summary>
		/// Not nullable, so if the member is missing it holds DateTime.MinValue rather than null.
		/// </summary>
		[DataMember]
		public DateTime DatePerformed { get; set; }

        [DataMember]
        public int ExamTypeId { get; set; }

		[DataMember]
		public bool PatientGivenTrialProduct { get; set; }

	}
}
