/*
 * When a retention tank has a flow series, its save hook attaches two pumped volume series built
 * from it, one per day and one per hour. Both use the Volume standard quantity and a periodic Diff
 * aggregation over FlowTimeSeries, and the two differ only in tag, display name and compute
 * period. Each setting is assigned only if not already configured.
 */
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Entities;
using FendaVia.Influx.TimeSeries;

namespace FendaVia.Influx.Monitoring.General
{
    internal static class RetentionTankExtensions
    {
        public const string PumpedVolume24hTag = "PumpedVolume24h";
        /// <summary>
        /// Same tag string as PumpExtensions.PumpedVolume1hTag, so both entity kinds attach their
        /// hourly pumped volume under one tag value.
        /// </summary>
        public const string PumpedVolume1hTag = "PumpedVolume1h";

        public const string RetentionTankExtensionsCreator = "MonitoringRetentionTank";

        public static void OnSave(RetentionTank entity, IInfluxEntitySaveChangesContext context)
        {
            // With no flow series, neither volume series is created.
            if (entity.FlowTimeSeries != null)
            {
                context.GetOrCreateAttachedSeries(entity, PumpedVolume24hTag, GeneralResources.PumpedVolume24hUTC)
                    .AssignStandardQuantityIfNotConfigured(() =>
                    {
                        return context.GetStandardQuantity(StandardQuantities.Volume);
                    })
                    .AssignComputeMethodIfNotConfigured(() =>
                    {
                        // A one-day period gives one aggregated value for each 24-hour span.
                        return new PeriodicAggregation
                        {
                            AggregationFunction = PeriodicAggregationFunction.Diff,
                            ComputePeriod = TimeSpan.FromDays(1),
                            InputTimeSeries = entity.FlowTimeSeries
                        };
                    });

                context.GetOrCreateAttachedSeries(entity, PumpedVolume1hTag, GeneralResources.PumpedVolume1h)
                    .AssignStandardQuantityIfNotConfigured(() =>
                    {
                        return context.GetStandardQuantity(StandardQuantities.Volume);
                    })
                    .AssignComputeMethodIfNotConfigured(() =>
                    {
                        // Identical to the daily aggregation except for the period, one hour here,
                        // so each day gives 24 values against one daily value.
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
