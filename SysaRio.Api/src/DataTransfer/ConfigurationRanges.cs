/*
 * Lists the allowed values for each lens parameter of a product configuration, one array per
 * parameter.
 */
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using static SysaRio.Api.Helpers.Namespaces;

namespace SysaRio.Api.DataTransfer
{
    [DataContract(Namespace = ProductConfigurations.ConfigurationRanges)]
	public class ConfigurationRanges
	{
		[DataMember]
		public decimal[] BaseCurves { get; set; }

		[DataMember]
		public decimal[] Diameters { get; set; }

		[DataMember]
		public decimal[] Spheres { get; set; }

		/// <summary>
		/// Cylinder, axis and add power arrays hold nullable entries, so a null entry can stand
		/// alongside numeric values; the other numeric arrays cannot hold null.
		/// </summary>
		[DataMember]
		public decimal?[] Cylinders { get; set; }

		[DataMember]
		public int?[] Axes { get; set; }

		[DataMember]
		public decimal?[] AddPowers { get; set; }

		[DataMember]
		public string[] AddPowerNames { get; set; }

		[DataMember]
		public string[] Colors { get; set; }
		
		[DataMember]
		public string[] MultifocalNames { get; set; }

	}
}
