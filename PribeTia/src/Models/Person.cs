using PribeTia.Methods;
using TelmeNix;
using System;
using System.Linq;
using System.Net.Http;
using SysaRio.Api.DataTransfer;

namespace PribeTia.Models
{
    /// <summary>
    /// Model of the Person entity (Patient)
    /// </summary>
    public class Person
    {
        /// <summary>
        /// Person ID type of value
        /// </summary>
        public int PeopleId { get; set; }
        /// <summary>
        /// Person first name
        /// </summary>
        public string FirstName { get; set; }
        /// <summary>
        /// Person last name
        /// </summary>
        public string LastName { get; set; }
        /// <summary>
        /// Person Middle name
        /// </summary>
        public string MiddleName { get; set; }
        /// <summary>
        /// Gender of the Person
        /// </summary>
        public string Gender { get; set; }
        /// <summary>
        /// The phone number property
        /// </summary>
        public string Phone { get; set; }
        /// <summary>
        /// Date of birth of the person entity
        /// </summary>
        public DateTime DateOfBirth { get; set; }

        /// <summary>
        /// New person method for performing an add of a  person
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public static int AddNewPerson(Patient p)
        {
            BasicResponse<int> response = null;
            int i = 0;

            // Build the Person request
            PersonRequest request = BuildPersonRequest(p.DateOfBirth, p.Email, p.FirstName,
                 p.MiddleName, p.LastName, p.Gender);

            // Send the request
            response = ApiConnector.Request<int>("People/", HttpMethod.Post, request, false);

            // Any status other than Success is either a match or a failure. An Informational reply
            // in group "PPL" means the person is already known, and its first detail is used as
            // that person's id. Every other status is logged and thrown as ApiCallException.
            if (response.StatusCode != StatusCode.Success)
            {
                // Access the possible id of the person
                if (response.StatusCode == StatusCode.Informational && response.StatusGroup == "PPL")
                    i = TelmeNix.DBNull.ToInt32(response.Details.First());
                else
                {
                    Utils.WriteToConsole(false, "ERROR SendToPeople: " + response.Message);
                    throw new ApiCallException(response);
                }
            }
            else
                // Grab the result id of the response
                i = response.Result;

            // Holds either the id of the newly created person or the id of the matched one, so
            // callers can treat both the same way.
            return i;
        }

        /// <summary>
        /// A function to build the person request
        /// </summary>
        /// <param name="dob"></param>
        /// <param name="email"></param>
        /// <param name="f"></param>
        /// <param name="m"></param>
        /// <param name="l"></param>
        /// <param name="g"></param>
        /// <returns></returns>
        static PersonRequest BuildPersonRequest(DateTime dob, string email, string f,
            string m, string l, string g)
        {
            // Null text fields become strings before Trim, so each name, email and gender field is
            // sent trimmed.
            PersonRequest person = new PersonRequest
            {
                DateOfBirth = (TelmeNix.DBNull.ToNullableDateTime(dob) ?? DateTime.Now),
                EmailAddress = TelmeNix.DBNull.ToString(email).Trim(),
                FirstName = TelmeNix.DBNull.ToString(f).Trim(),
                MiddleName = TelmeNix.DBNull.ToString(m).Trim(),
                LastName = TelmeNix.DBNull.ToString(l).Trim(),
                Gender = TelmeNix.DBNull.ToString(g).Trim()
            };

            // SpecifyKind only relabels the value as UTC. It does not shift the clock time, so a
            // date of birth stays on the same calendar day.
            if (person.DateOfBirth != null)
                person.DateOfBirth = DateTime.SpecifyKind((DateTime)person.DateOfBirth, DateTimeKind.Utc);

            return person;
        }
    }
}
