/*
 * Builds a Doctor from an ADS lookup of a DOCTOR record, keyed either by a numeric provider key or
 * by a string id. Each PopulateDoctor overload gets the first result row as a dynamic object and
 * passes it to LoadDoctor, which copies its fields into the properties with runtime binding.
 */
using PribeTia.Methods;
using System.Dynamic;
using TelmeNix;

namespace PribeTia.Models
{
    public class Doctor
    {
        public string DoctorId { get; set; }
        public string ProvUnique { get; set; }
        public string Salute { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }

        public static Doctor PopulateDoctor(int provUnique)
        {
            dynamic doc = GetDoctorDynamic(provUnique);
            return LoadDoctor(doc);
        }

        public static Doctor PopulateDoctor(string docId)
        {
            dynamic doc = GetDoctorDynamic(docId);
            return LoadDoctor(doc);
        }

        private static object GetDoctorDynamic(int provUnique)
        {
            // The integer goes straight into the key, so 42 gives DOCTOR(42).
            var call = new AdsConnector { UrlParms = $"DOCTOR({provUnique})" };
            var ar = AdsConnector.MakeAdsCall(call);
            // Only the first row of results is used.
            dynamic doc = ar.ParsedResult.d.results[0];
            return doc;
        }

        private static object GetDoctorDynamic(string docId)
        {
            // Single quotes are doubled, so a'b gives DOCTOR(id = 'a''b'), and a null id gives an
            // empty quoted value.
            var call = new AdsConnector { UrlParms = "DOCTOR(id = '" + docId?.Replace("'", "''") + "')" };
            var ar = AdsConnector.MakeAdsCall(call);
            dynamic doc = ar.ParsedResult.d.results[0];
            return doc;
        }

        private static Doctor LoadDoctor(dynamic doc)
        {
            // PROVUNIQUE is turned into text before DBNull.ToString, unlike the other fields.
            Doctor dr = new Doctor
            {
                DoctorId = DBNull.ToString(doc.ID),
                ProvUnique = DBNull.ToString(doc.PROVUNIQUE.ToString()),
                Salute = DBNull.ToString(doc.SALUTE),
                FirstName = DBNull.ToString(doc.FIRST),
                MiddleName = DBNull.ToString(doc.MIDDLE),
                LastName = DBNull.ToString(doc.LAST)
            };

            return dr;
        }
    }
}
