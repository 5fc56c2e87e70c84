/*
 * Defines a data-contract settings item holding one boolean flag, with display names taken from
 * StorageResources and the flag marked for configuration persistence.
 */
using System.Runtime.Serialization;
using Lordetro.Em2s.Configuration.Services;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Influx.Client;
using Lordetro.Em2s.Application.Modules.Monitoring;

namespace FendaVia.Influx.Monitoring.Storage
{
	[DataContract(Namespace = "http://schemas.vendor.example/influx/1.0.0/monitoring")]
	[LocalizableDisplayName(typeof(StorageResources), nameof(StorageResources.StorageIndicatorsVirtualSettings))]
	public class StorageIndicatorsVirtualSettings : InfluxSettingItem
	{
		/// <summary>
		/// Serialized as a data member and stored with the configuration, this flag is false until
		/// it is assigned.
		/// </summary>
		[DataMember]
		[ConfigurationPersistable]
		[LocalizableDisplayName(typeof(StorageResources), nameof(StorageResources.UseVirtualStorageTankForAreaStorageIndicators))]
		public bool UseVirtualStorageTankForAreaIndicators
	    {
	        get; set;
	    } 
	}
}
