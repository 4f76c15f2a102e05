/*
 * Creates, reads and links exam records through two connectors. PopulateExam looks an exam up
 * through AdsConnector by its unique number. PostSellazaExam posts a new exam through ApiConnector
 * and returns an Exam that holds the request, the reply and the new id. SetExamPatientAndDoctor
 * and SetExamPrescription take an exam id, such as that NewExamId, and patch patient, doctor and
 * prescription links onto the exam.
 */
using System;
using PribeTia.Methods;
using SysaRio.Api.DataTransfer;
using System.Net.Http;
using System.Web;

namespace PribeTia.Models
{
    public class Exam
    {
        public int SellazaExamId { get; set; }
        public int ExamUnique { get; set; }
        /// <summary>
        /// BuildSellazaExamRequest sets these three: the request it sent, the service's reply, and
        /// the id read from that reply's Result.
        /// </summary>
        public ExamRequest ExamRequest { get; set; }
        public BasicResponse<int> BasicResponse { get; set; }
        public int NewExamId { get; set; }

        /// <summary>
        /// The exam row is read but never copied onto the result, so only ExamUnique is set. An
        /// exam with no row throws from the [0] index.
        /// </summary>
        public static Exam PopulateExam(int examUnique)
        {
            dynamic exam = GetExamAsDynamic(examUnique);
            Exam item = new Exam { ExamUnique = examUnique };
            return item;
        }

        /// <summary>
        /// Builds the URL part from the unique number, so 42 gives EXAM(42), and returns the first
        /// entry of the parsed d.results array. The entry is dynamic, so its members are checked
        /// only at run time.
        /// </summary>
        private static dynamic GetExamAsDynamic(int examUnique)
        {
            AdsConnector adsConn = new AdsConnector
            {
                UrlParms = string.Format("EXAM({0})", examUnique)
            };

            AdsResponse response = AdsConnector.MakeAdsCall(adsConn);

            return response.ParsedResult.d.results[0];
        }

        public static Exam PostSellazaExam(string examDate)
        {
            return BuildSellazaExamRequest(examDate);
        }

        private static Exam BuildSellazaExamRequest(string examDate)
        {
            // The exam is posted with type 1 and no doctor or patient, since
            // SetExamPatientAndDoctor sets those two links. Convert.ToDateTime parses examDate
            // with the current culture and throws FormatException on text it cannot read.
            ExamRequest request = new ExamRequest()
            {
                DoctorId = null,
                ExamTypeId = 1,
                DatePerformed = Convert.ToDateTime(examDate),
                PatientId = null,
                PatientGivenTrialProduct = false
            };

            Exam examWrapper = new Exam
            {
                ExamRequest = request
            };
            examWrapper.BasicResponse = ApiConnector.Request<int>("Exams/", HttpMethod.Post, request);
            examWrapper.NewExamId = examWrapper.BasicResponse.Result;

            return examWrapper;
        }

        /// <summary>
        /// Patches the patient id onto the exam, then looks the doctor up by myDoctorId. The id is
        /// URL-encoded so spaces or an ampersand survive the query string. The doctor's Id is
        /// patched on only when the lookup returns a doctor; otherwise no doctor patch is sent.
        /// </summary>
        public static void SetExamPatientAndDoctor(int newExamId, int newPatientId, string myDoctorId)
        {
            //Update the exam to ensure that the patient ID is set correctly
            ApiConnector.Request(string.Format("Exams/{0}/!setPatientId={1}", newExamId, newPatientId), PribeTia.Net.Http.HttpMethod.Patch, null);
            BasicResponse<DoctorResult_v2> response = ApiConnector.Request<DoctorResult_v2>(string.Format("Doctors/?myId={0}", HttpUtility.UrlEncode(myDoctorId)), HttpMethod.Get, null, false);

            DoctorResult_v2 doctor = response.Result;
            if (doctor != null)
            {
                ApiConnector.Request(string.Format("Exams/{0}/!setDoctorId={1}", newExamId, doctor.Id), PribeTia.Net.Http.HttpMethod.Patch, null);
            }

        }
        /// <summary>
        /// Points each eye's prescription at the exam, OD first and then OS. A side whose line or
        /// RxId is null is skipped, so zero, one or two patches are sent.
        /// </summary>
        public static void SetExamPrescription(int newExamId, OrderLine odLine, OrderLine osLine)
        {
            //Set the prescriptions' exam ID to the right thing.
            Log4Net.LogDebug("Trying to set the Prescription for Exam Id" + newExamId);
            if (odLine != null)
            {
                if (odLine.RxId != null)
                {
                    ApiConnector.Request(string.Format("Prescriptions/{0}/!setExamId={1}", odLine.RxId, newExamId), PribeTia.Net.Http.HttpMethod.Patch, null);
                    Log4Net.LogDebug("OD RxId: " + odLine.RxId);
                }
            }

            if (osLine != null)
            {
                if (osLine.RxId != null)
                {
                    ApiConnector.Request(string.Format("Prescriptions/{0}/!setExamId={1}", osLine.RxId, newExamId), PribeTia.Net.Http.HttpMethod.Patch, null);
                    Log4Net.LogDebug("OS RxId: " + osLine.RxId);
                }
            }

            Log4Net.LogDebug("Prescription update completed");

        }

    }
}
