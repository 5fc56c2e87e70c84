/*
 * Reads StorageIndicatorsVirtualSettings for an entity through the default settings hierarchy and
 * returns its virtual-storage-tank flag, or false when no settings are found.
 */
using FendaVia.Influx.Monitoring;
using FendaVia.Influx.Configuration;

namespace FendaVia.Influx.Monitoring.Storage;

internal static class InfluxSettingsExtension
{
	internal static bool UseVirtualStorageTankForAreaIndicatorsInSettings(this IInfluxSettingsService influxSettingsService, InfluxEntity instance)
	{
		var settings = influxSettingsService.GetSettingUsingDefaultHierarchy<StorageIndicatorsVirtualSettings>(instance);
		return settings?.UseVirtualStorageTankForAreaIndicators ?? false;
	}
}
