/*
 * Returned form of a phone with its Id and a fuzzy Equals.
 */
using TelmeNix;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using static SysaRio.Api.Helpers.Namespaces;

namespace SysaRio.Api.DataTransfer
{
	[DataContract(Name = "Phone", Namespace = Phones.Phone)]
	public class PhoneResult : PhoneRequest
	{
        [DataMember]
        public int Id { get; set; }

        public bool Equals(PhoneResult other)
        {
            bool result = false;
            // Equal type ids, including both null, are needed. The numbers then only need a
            // Jaro-Winkler score above 0.60, far looser than the 0.95 used for address components.
            if (this.PhoneTypeId == other.PhoneTypeId)
            {
                result = TelmeNix.Extensions.JaroWinklerDistance(this.Number, other.Number) > 0.60;
            }
            return result;
        }
    }
}
