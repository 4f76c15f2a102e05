/*
 * Extends the address contract with a stored Id and a fuzzy Equals used to decide whether two
 * addresses are the same. Equals sorts each side's non-blank lines and pairs them by position.
 * Each line is split into components; for country code 840 a regex yields street, state, ZIP and
 * ZIP extension, and any other code keeps the whole line. Equal when at least 80% of paired
 * components score above 0.95 Jaro-Winkler.
 */
using TelmeNix;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using static SysaRio.Api.Helpers.Namespaces;

namespace SysaRio.Api.DataTransfer
{
    [DataContract(Name = "Address", Namespace = Addresses.Address)]
    public class AddressResult : AddressRequest
    {
        [DataMember]
        public int Id { get; set; }

        /// <summary>
        /// Returns false when country codes differ or either side has null Lines. The other address
        /// must not be null.
        /// </summary>
        public bool Equals(AddressResult other)
        {
            bool result = false;

            // Equal CountryCode values that are both null pass this check; a null code has no
            // splitting rule, like any code other than 840.
            if (this.CountryCode == other.CountryCode)
            {
                if (this.Lines != null && other.Lines != null)
                {
                    // Both arrays take the longer length, and slots not filled by non-blank lines
                    // stay null. Sorting descending makes the comparison ignore the order in which
                    // lines were sent.
                    int l = Math.Max(this.Lines.Length, other.Lines.Length);

                    string[] a1 = new string[l];
                    string[] a2 = new string[l];

                    this.Lines.Where(l1 => !string.IsNullOrWhiteSpace(l1)).OrderByDescending(l1 => l1).ToArray().CopyTo(a1, 0);
                    other.Lines.Where(l1 => !string.IsNullOrWhiteSpace(l1)).OrderByDescending(l1 => l1).ToArray().CopyTo(a2, 0);

                    var similarity = 0D;
                    var similarComponents = 0;

                    for (int i = 0; i < l; i++)
                    {
                        var l1Parts = GetAddressComponents(a1[i], this.CountryCode.GetValueOrDefault());

                        var l2Parts = GetAddressComponents(a2[i], other.CountryCode.GetValueOrDefault());

                        // A pair whose component counts differ adds one to the total and nothing
                        // to the matches. For example, a city line that matched the 840 pattern on
                        // only one side counts as one miss.
                        if (l1Parts.Length == l2Parts.Length)
                        {
                            
                            for (int c = 0; c < l1Parts.Length; c++)
                            {
                                similarity += 1;
                                similarComponents += Convert.ToInt32(TelmeNix.Extensions.JaroWinklerDistance(l1Parts[c], l2Parts[c], false) > 0.95);
                            }
                        }
                        else
                        {
                            similarity += 1;
                        }
                    }

                    // similarity is a double, so this is a real ratio. For example, 4 matches out
                    // of 5 gives 0.8, which is true. With two empty Lines arrays the total is 0,
                    // 0/0 is NaN, and the result is false.
                    result = (similarComponents / similarity >= 0.8);
                }
            }

            return result;
        }

        /// <summary>
        /// Picks a splitting function by country code; codes with no case return the line as a
        /// one-element array.
        /// </summary>
        private string[] GetAddressComponents(string line, int countryCode)
        {
            string[] lineComponents = new[] { line };

            Func<string, string[]> function = default;
            switch (countryCode)
            {
                case 840:
                    function = Get840LineComponents;
                    break;
                default:
                    break;
            }

            if(function != null)
            {
                lineComponents = function(line);
            }
            return lineComponents;
        }

        private string[] Get840LineComponents(string line)
        {
            line = line ?? string.Empty;

            string[] components = new[] { line };

            Match match = default;

            // Not anchored, so a match anywhere in the line counts. Skip(1) drops group 0, the
            // whole match. For example, "1 Main St, NY 10001" gives {"1 Main St","NY","10001",""};
            // the unmatched optional group yields an empty string.
            if ((match = Regex.Match(line, @"(.+), ([A-Z]{2}) {1,2}(\d{5})(?:-(\d{4}))?")).Success)
            {
                components = match.Groups.Cast<Group>().Skip(1).Select(l => l.Value).ToArray();
            }
            return components;
        }
    }
}
