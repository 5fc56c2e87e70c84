/*
 * When a pump has a flow series, its save hook gets or creates an hourly pumped volume series
 * attached under PumpedVolume1hTag. That series gets the Volume standard quantity and a periodic
 * Diff aggregation over the pump's FlowTimeSeries, each only if not already configured.
 * GetPumpedVolumeTimeSeries reads the same tag back.
 */
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Entities;
using FendaVia.Influx.TimeSeries;

namespace FendaVia.Influx.Monitoring.General
{
	internal static class PumpExtensions
	{
        public const string PumpedVolume1hTag = "PumpedVolume1h";

        public const string PumpExtensionsCreator = "MonitoringPump";

        public static ScalarTimeSeries? GetPumpedVolumeTimeSeries(Pump entity)
        {
            return entity.GetAttachedScalarTimeSeries(PumpedVolume1hTag);
        }

        public static void OnSave(Pump entity, IInfluxEntitySaveChangesContext context)
        {
            // Without a flow series, nothing is created and any series already attached under the
            // tag is left as it is.
            if (entity.FlowTimeSeries != null)
            {
                context.GetOrCreateAttachedSeries(entity, PumpedVolume1hTag, GeneralResources.PumpedVolume1h)
                    .AssignStandardQuantityIfNotConfigured(() =>
                    {
                        return context.GetStandardQuantity(StandardQuantities.Volume);
                    })
                    .AssignComputeMethodIfNotConfigured(() =>
                    {
                        // Uses Diff, not the Integration that catchment drain volumes apply to
                        // their flow series, with one-hour periods.
                        return new PeriodicAggregation
                        {
                            AggregationFunction = PeriodicAggregationFunction.Diff,
                            ComputePeriod = TimeSpan.FromHours(1),
                            InputTimeSeries = entity.FlowTimeSeries
                        };
                    });
            }
        }
    }
}
