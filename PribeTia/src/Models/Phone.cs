using TelmeNix;
using System;
using System.Net.Http;
using System.Text.RegularExpressions;
using SysaRio.Api.DataTransfer;

namespace PribeTia.Models
{
    /// <summary>
    /// Class holding information for a:
    /// Phone Number + Phone Type
    /// </summary>
    public class Phone
    {
        /// <summary>
        /// Property held in phone
        /// </summary>
        public PhoneType PhoneType { get; set; }
        /// <summary>
        /// Property held in phone
        /// </summary>
        public string PhoneNumber { get; set; }

        /// <summary>
        /// A simple load method that returns a phone type + phone number pair
        /// </summary>
        /// <param name="pt"></param>
        /// <param name="pn"></param>
        /// <returns></returns>
        public static Phone LoadPhone(PhoneType pt, string pn)
        {
            Phone p = new Phone
            {
                PhoneType = pt,
                PhoneNumber = pn
            };
            return p;
        }

        /// <summary>
        /// A method that handles the phone number matching then
        /// performs the update
        /// </summary>
        /// <param name="o"></param>
        public static void SavePhones(Order o)
        {
            BasicResponse<PhoneResult[]> response = ApiConnector.Request<PhoneResult[]>(string.Format("People/{0}/Phones/",
                o.Patient.NewPersonId));

            // Person's phones
            PhoneResult[] person_phones = response.Result;

            int home_phone_id = 0;
            int cell_phone_id = 0;

            // Sanitized user phone numbers
            string homephone = (Regex.Replace(o.Patient.HomePhone.PhoneNumber, "[^0-9]", string.Empty).Length == 10) ? Regex.Replace(o.Patient.HomePhone.PhoneNumber, "[^0-9]", string.Empty).Trim() : string.Empty;
            string cellphone = (Regex.Replace(o.Patient.CellPhone.PhoneNumber, "[^0-9]", string.Empty).Length == 10) ? Regex.Replace(o.Patient.CellPhone.PhoneNumber, "[^0-9]", string.Empty).Trim() : string.Empty;

            // Phone Numbers
            PhoneResult home_phone = new PhoneResult { IsPreferred = false, Note = string.Empty, Number = homephone, PhoneTypeId = 2 };
            // The ids sent to the service are 2 for home and 3 for cell. They are not the
            // PhoneType enum values.
            PhoneResult cell_phone = new PhoneResult { IsPreferred = false, Note = string.Empty, Number = cellphone, PhoneTypeId = 3 };

            // See if the user already has the phones
            foreach (PhoneResult pr in person_phones)
            {
                // Only the first existing phone that matches is used for each type. Because of the
                // else, a record taken as the home phone is not also tested as the cell phone in
                // the same pass.
                if (home_phone_id == 0 && pr.Equals(home_phone))
                    home_phone_id = pr.Id;
                else
                    if (cell_phone_id == 0 && pr.Equals(cell_phone))
                    cell_phone_id = pr.Id;
            }

            // This is shared by both branches and is overwritten by each POST result.
            int phone_id = 0;

            // Send the phones provided for update or add
            if (!string.IsNullOrWhiteSpace(home_phone.Number))
            {
                // Process home phone
                if (home_phone_id == 0)
                {
                    // Add a new phone
                    BasicResponse<int> phone_response = ApiConnector.Request<int>("Phones/", HttpMethod.Post, home_phone);

                    // The phone is created without an owner, and the PATCH below attaches it to
                    // the person. Without that second call the phone stays unlinked.
                    phone_id = phone_response.Result;

                    ApiConnector.Request(string.Format("Phones/{0}/!setPersonId={1}", phone_id, o.Patient.NewPersonId), Net.Http.HttpMethod.Patch);
                }
                else
                {
                    // Setting the matched id makes the PUT overwrite the existing record instead
                    // of creating a duplicate.
                    home_phone.Id = home_phone_id;

                    // Update home phone
                    ApiConnector.Request(string.Format("Phones/{0}/", home_phone.Id), HttpMethod.Put, home_phone);
                }
            }

            if (!string.IsNullOrWhiteSpace(cell_phone.Number))
            {
                // Process cell phone
                if (cell_phone_id == 0)
                {
                    // Add a new phone
                    BasicResponse<int> phone_response = ApiConnector.Request<int>("Phones/", HttpMethod.Post, cell_phone);

                    phone_id = phone_response.Result;

                    ApiConnector.Request(string.Format("Phones/{0}/!setPersonId={1}", phone_id, o.Patient.NewPersonId), Net.Http.HttpMethod.Patch);
                }
                else
                {
                    cell_phone.Id = cell_phone_id;

                    // Update cell phone
                    ApiConnector.Request(string.Format("Phones/{0}/", cell_phone.Id), HttpMethod.Put, cell_phone);
                }
            }
        }
    }
}
