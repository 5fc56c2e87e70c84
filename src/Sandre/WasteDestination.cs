/*
 * Describes where a waste goes, as a persisted entity with a required structure type and an
 * optional downstream code of at most 12 characters.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;

namespace FendaVia.Influx.Monitoring.Sandre
{
	[DataContract(Namespace = "http://schemas.fendavia.com/influx/1.0.0/monitoring")]
	[LocalizableDisplayName(typeof(SandreResource), "Destination")]
	public class WasteDestination : InfluxEntity
	{
		/// <summary>
		/// Initialize a new instance of the <see cref="WasteDestination"/> class.
		/// </summary>
		public WasteDestination()
		{
			// New instances start with WWTP as their type unless it is set afterwards.
			Type = SewageStructureType.WWTP;
		}

		[DataMember]
		[Required]
		[ConfigurationPersistable]
		[LocalizableDisplayName(typeof(SandreResource), "StructureType")]
		public SewageStructureType Type { get; set; }

		[DataMember]
		[ConfigurationPersistable]
		[MaxLength(12)]
		[LocalizableDisplayName(typeof(SandreResource), "DownstreamCode")]
		public string DownstreamCode { get; set; }
	}
}
