/*
 * Runs when a sewer overflow is saved, in two steps: first it attaches overflow duration and count
 * series over the default and daily periods, then it keeps a per-structure event series on the
 * Sandre properties. The statistics are built only if the overflow has an OverflowTimeSeries.
 * Durations use SignalDuration with the Time quantity, and counts use SignalCount with no
 * quantity, all on signal value 1. The event series step needs SandreOverflowProperties to be
 * attached; it names the series after the overflow and keeps that name in line with it on each
 * save.
 */
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Monitoring.Sandre;
using FendaVia.Influx.TimeSeries;

namespace FendaVia.Influx.Monitoring.General
{
    internal static class SewerOverflowExtensions
    {
        public const string Count1hTag = "Count1h";
        public const string Count24hTag = "Count24h";
        public const string Duration1hTag = "Duration1h";
        public const string Duration24hTag = "Duration24hTag";

        public const string SewerOverflowExtensionsCreator = "MonitoringSewerOverflow";

        /// <summary>
        /// The two steps are independent: the event series is handled even when there is no
        /// overflow signal, and the statistics even when there are no Sandre properties.
        /// </summary>
        public static void OnSave(SewerOverflowBase entity, IInfluxEntitySaveChangesContext context)
        {
            GetOrCreateAttachedSeries(entity, context);
            CreateOrUpdateStructureEventsTimeSeries(entity);
        }

        /// <summary>
        /// Public extension, so it can also be called outside OnSave to sync the event series with
        /// the current overflow name.
        /// </summary>
        public static void CreateOrUpdateStructureEventsTimeSeries(this SewerOverflowBase entity)
        {
            var sandreOverflowProperties = entity.GetAttachedProperty<SandreOverflowProperties>();
            // The name is EventTimeSeriesName formatted with the overflow's Name under the
            // invariant culture, so it does not vary with the user's locale.
            string structureEventsSerieName =
                StringHelper.FormatInvariantCulture(SandreResource.EventTimeSeriesName, entity.Name);

            // Overflows without Sandre properties get no event series; the name computed above is
            // simply discarded.
            if (sandreOverflowProperties == null)
            {
                return;
            }

            if (sandreOverflowProperties.EventTimeSeries != null)
            {
                // Rename time serie if overflow is renamed as well...
                sandreOverflowProperties.EventTimeSeries.Name = structureEventsSerieName;
            }
            else
            {
                // A first save creates the series with a ManualScalarDataSource, not a compute
                // method; on later saves the branch above only renames it.
                sandreOverflowProperties.EventTimeSeries = new ScalarTimeSeries
                {
                    Name = structureEventsSerieName,
                    Source = new ManualScalarDataSource()
                };
            }
        }

        /// <summary>
        /// Private helper with a two-argument signature, separate from the context's
        /// GetOrCreateAttachedSeries that it calls four times.
        /// </summary>
        private static void GetOrCreateAttachedSeries(SewerOverflowBase entity, IInfluxEntitySaveChangesContext context)
        {
            // Everything below depends on OverflowTimeSeries; without it no statistic series is
            // created.
            if (entity.OverflowTimeSeries != null)
            {
                context.GetOrCreateAttachedSeries(entity, Duration1hTag, GeneralResources.OverflowDuration1h)
                    .AssignStandardQuantityIfNotConfigured(() =>
                    {
                        return context.GetStandardQuantity(StandardQuantities.Time);
                    })
                    .AssignComputeMethodIfNotConfigured(() =>
                    {
                        // Duration of the overflow signal at value 1 over the default period.
                        return new SignalDuration()
                        {
                            Period = Consts.DefaultAggregationPeriod,
                            InputTimeSeries = entity.OverflowTimeSeries,
                            ConditionValue = 1,
                        };
                    });

                context.GetOrCreateAttachedSeries(entity, Count1hTag, GeneralResources.OverflowCount1h)
                    .AssignComputeMethodIfNotConfigured(() =>
                    {
                        // Counts occurrences of the signal value 1 over the default period; no
                        // standard quantity is assigned.
                        return new SignalCount()
                        {
                            Period = Consts.DefaultAggregationPeriod,
                            InputTimeSeries = entity.OverflowTimeSeries,
                            ConditionValue = 1,
                        };
                    });

                context.GetOrCreateAttachedSeries(entity, Duration24hTag, GeneralResources.OverflowDuration24h)
                    .AssignStandardQuantityIfNotConfigured(() =>
                    {
                        return context.GetStandardQuantity(StandardQuantities.Time);
                    })
                    .AssignComputeMethodIfNotConfigured(() =>
                    {
                        // Same as the first duration but over Consts.DailyAggregationPeriod.
                        return new SignalDuration()
                        {
                            Period = Consts.DailyAggregationPeriod,
                            InputTimeSeries = entity.OverflowTimeSeries,
                            ConditionValue = 1,
                        };
                    });

                context.GetOrCreateAttachedSeries(entity, Count24hTag, GeneralResources.OverflowCount24h)
                    .AssignComputeMethodIfNotConfigured(() =>
                    {
                        // Daily count; with the duration above, this gives the daily pair matching
                        // the default-period pair.
                        return new SignalCount()
                        {
                            Period = Consts.DailyAggregationPeriod,
                            InputTimeSeries = entity.OverflowTimeSeries,
                            ConditionValue = 1,
                        };
                    });
            }
        }
    }
}
