/*
 * Loads one patient row from the ADS source by its PatUnique key, maps its columns into a Patient,
 * and registers that patient in SellazaHealth. PopulatePatient drives the flow:
 * GetPatientAsDynamic fetches the row, AddNewPerson and then AddNewPatient create the remote
 * records, and GetSellazaAddressResults reads back the addresses stored for the new person.
 * AddNewPatient depends on NewPersonId already being set. An informational PAT response is treated
 * as an existing patient, whose id is reused instead of failing.
 */
using System;
using System.Linq;
using PribeTia.Methods;
using TelmeNix;
using DBNull = TelmeNix.DBNull;

namespace PribeTia.Models
{
    public class Patient : Person
    {
        /// <summary>
        /// Source-side patient key, used both to query ADS and, as text, as MyPatientId on the
        /// remote patient.
        /// </summary>
        public int PatUnique { get; set; }

        public int NewPersonId { get; set; }
        public int NewPatientId { get; set; }
        public string DoctorId { get; set; }
        public string Email { get; set; }
        public Address PatientAddress { get; set; }
        public Phone HomePhone { get; set; }
        public Phone CellPhone { get; set; }

        /// <summary>
        /// Addresses read back from People/{NewPersonId}/Addresses/ after the person and patient
        /// are created.
        /// </summary>
        public SysaRio.Api.DataTransfer.AddressResult[] SellazaAddressResults { get; set; }

        public static Patient PopulatePatient(int patUnique)
        {
            // Address fields are looked up through the ShipToPat mapping and all other fields
            // through the Patient mapping; each mapper turns a logical key such as "City" into the
            // column name used to index the row.
            var mapperPat = Mapper.GetMapperByMod(MapperModule.Patient);
            var mapperShipToPat = Mapper.GetMapperByMod(MapperModule.ShipToPat);

            dynamic currentPat = GetPatientAsDynamic(patUnique);

            var address1 = DBNull.ToString(currentPat[mapperShipToPat.Columns.FirstOrDefault(t => t.Key == "Address1")?.Value]);
            var city = DBNull.ToString(currentPat[mapperShipToPat.Columns.FirstOrDefault(t => t.Key == "City")?.Value]);
            var state = DBNull.ToString(currentPat[mapperShipToPat.Columns.FirstOrDefault(t => t.Key == "State")?.Value]);
            var zip = DBNull.ToString(currentPat[mapperShipToPat.Columns.FirstOrDefault(t => t.Key == "Zip")?.Value]);
            var homePhone = DBNull.ToString(currentPat[mapperPat.Columns.FirstOrDefault(t => t.Key == "HomePhone")?.Value]);
            var cellPhone = DBNull.ToString(currentPat[mapperPat.Columns.FirstOrDefault(t => t.Key == "CellPhone")?.Value]);

            // Build patient to insert into SellazaHealth
            Patient patient = new Patient
            {
                PatUnique = patUnique,
                DoctorId = DBNull.ToString(currentPat[mapperPat.Columns.FirstOrDefault(t => t.Key == "DoctorId")?.Value]).Trim(),
                FirstName = DBNull.ToString(currentPat[mapperPat.Columns.FirstOrDefault(t => t.Key == "FirstName")?.Value]).Trim(),
                MiddleName = DBNull.ToString(currentPat[mapperPat.Columns.FirstOrDefault(t => t.Key == "MiddleName")?.Value]).Trim(),
                LastName = DBNull.ToString(currentPat[mapperPat.Columns.FirstOrDefault(t => t.Key == "LastName")?.Value]).Trim(),
                Gender = DBNull.ToString(currentPat[mapperPat.Columns.FirstOrDefault(t => t.Key == "Gender")?.Value]).Trim(),
                DateOfBirth = DBNull.ToNullableDateTime(currentPat[mapperPat.Columns.FirstOrDefault(t => t.Key == "DateOfBirth")?.Value]) ?? DateTime.Now,
                Email = DBNull.ToString(currentPat[mapperPat.Columns.FirstOrDefault(t => t.Key == "Email")?.Value]),
                PatientAddress = Address.BuildAddress(address1, "", city, state, zip),
                HomePhone = PribeTia.Models.Phone.LoadPhone(PhoneType.Home, homePhone),
                CellPhone = PribeTia.Models.Phone.LoadPhone(PhoneType.Cell, cellPhone)
            };

            // AddNewPatient reads patient.NewPersonId, so the person must be created before the
            // patient; swapping these two lines would send a zero PersonId.
            patient.NewPersonId = Patient.AddNewPerson(patient);
            // GetSellazaAddressResults is keyed by the person id, not the patient id.
            patient.NewPatientId = Patient.AddNewPatient(patient);
            patient.SellazaAddressResults = GetSellazaAddressResults(patient.NewPersonId);

            return patient;
        }

        private static dynamic GetPatientAsDynamic(int patUnique)
        {
            // For patUnique 42 the URL parameter is PATIENT(42), selecting that single patient.
            AdsConnector c = new AdsConnector
            {
                UrlParms = $"PATIENT({patUnique})"
            };
            AdsResponse response = Methods.AdsConnector.MakeAdsCall(c);

            // Only the first element of d.results is used, returned as a dynamic row that
            // PopulatePatient indexes by column name.
            return response.ParsedResult.d.results[0];
        }

        private static int AddNewPatient(Patient p)
        {
            BasicResponse<int> response = null;
            // Stays 0 only until one of the branches below sets it; any other outcome throws.
            int patientId = 0;

            SysaRio.Api.DataTransfer.PatientRequest request = new SysaRio.Api.DataTransfer.PatientRequest
            {
                MyPatientId = p.PatUnique.ToString(),
                PersonId = p.NewPersonId,
                DateStarted = DateTimeOffset.UtcNow.UtcDateTime
            };

            response = ApiConnector.Request<int>("Patients/", PribeTia.Net.Http.HttpMethod.Post, request, false);

            if (response.StatusCode == StatusCode.Success)
            {
                // On success Result is the newly created patient id, and the person link is then
                // set with a separate PATCH.
                patientId = response.Result;

                // Also must add PersonId to this new patient.
                ApiConnector.Request($"Patients/{patientId}/!setPersonId={p.NewPersonId}", PribeTia.Net.Http.HttpMethod.Patch, null);
            }
            else
            {
                // Exception likely: StatusCode: 3, StatusGroup: "PAT"
                if (response.StatusCode == StatusCode.Informational && response.StatusGroup == "PAT")
                {
                    // For an existing patient the first Details entry holds its id, converted to
                    // int and returned in place of a new one.
                    patientId = DBNull.ToInt32(System.Linq.Enumerable.First(response.Details));
                }
                else
                {
                    // Any other failure is logged and raised as ApiCallException, so
                    // PopulatePatient gets no patient.
                    Utils.WriteToConsole(false, "ERROR SendToPatients: " + response.Message);
                    throw new ApiCallException(response);
                }

                // If patient exists, load the patient
                BasicResponse<SysaRio.Api.DataTransfer.PatientResult> getPatientResponse = ApiConnector.Request<SysaRio.Api.DataTransfer.PatientResult>($"Patients/{patientId}/");
                request = getPatientResponse.Result;
            }

            return patientId;
        }

        public static SysaRio.Api.DataTransfer.AddressResult[] GetSellazaAddressResults(int newPersonId)
        {
            // Returns only the Result of the call, without checking its status.
            return ApiConnector.Request<SysaRio.Api.DataTransfer.AddressResult[]>($"People/{newPersonId}/Addresses/").Result;
        }
    }
}
