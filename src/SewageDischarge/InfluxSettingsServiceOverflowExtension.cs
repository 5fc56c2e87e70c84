/*
 * Reads whether area indicators should use a virtual weir from the spillover settings resolved for
 * an area.
 */
using FendaVia.Em2s;
using FendaVia.Influx.CalculationDefinitions;
using FendaVia.Influx.Entities;

namespace FendaVia.Influx.Monitoring.SewageDischarge;

internal static class InfluxSettingsServiceOverflowExtension
{
    internal static bool UseVirtualWeirForAreaIndicatorsInSettings(this IInfluxSettingsService influxSettingsService, IArea instance)
    {
        var setting = influxSettingsService.GetSettingUsingDefaultHierarchy<SpilloverIndicatorsSettings>(instance);

        // A missing setting yields false.
        return setting?.UseVirtualWeirForAreaIndicators ?? false;
    }
}
