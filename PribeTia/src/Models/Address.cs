using System;
using System.Collections.Generic;
using System.Linq;

namespace PribeTia.Models
{
	public class Address
	{
		#region Properties

		public string Address1 { get; set; }
		public string Address2 { get; set; }
		public string City { get; set; }
		public string State { get; set; }
		public string Zip { get; set; }

		public List<string> AddressList { get; set; }

		#endregion

		public static Address BuildAddress(string a1, string a2, string city, string state, string zip)
		{
			Address add = new Address
			{
				Address1 = a1,
				Address2 = a2,
				City = city,
				State = state,
				Zip = zip
			};

			// AddressList is computed once here, so later changes to the other properties are not
			// reflected in it unless BuildAddressList is called again.
			add.AddressList = Address.BuildAddressList(add);

			return add;
		}

		public static List<string> BuildAddressList(Address a)
		{
			List<string> tmp = new List<string>();

			tmp.AddRange(a.Address1.Split(','));
			tmp.Add($"{ a.City }, { a.State }  { a.Zip }");

			tmp = tmp.Select(l => l.Trim()).ToList();

			return tmp;
		}
	}
}
