using Influx.AspNetCore;
using FendaVia.Em2s;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Indicators;
using FendaVia.Influx.TimeSeries;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace FendaVia.Influx.Monitoring.Coyote
{
    /// <summary>
    /// Provides access to the indicators calculated for the <see cref="IPumpingStation"/>s.
    /// </summary>
    public class PumpingStationIndicators : IIndicatorFactory
    {
        /// <summary>
        /// Gets or sets the instance name of the <see cref="EstimatedFlow"/> indicator of a <see cref="PumpingStation"/>, which is an estimation of the flow exiting the pumping station based of the flow sensor and the run time.
        /// </summary>
        public static readonly string EstimatedFlowName = "EstimatedFlow";

        /// <summary>
        /// Gets or sets the instance name of the <see cref="EstimatedPumpedVolume24h"/> indicator of a <see cref="PumpingStation"/>, which is an estimation of the volume pumped per hour 24H by the pumping station based of the flow sensor and the run time.
        /// </summary>
        public static readonly string EstimatedPumpedVolume24HName = "EstimatedPumpedVolume24H";

        /// <inheritdoc/>
        public void Build(IIndicatorManager indicatorManager, FendaVia.Em2s.IServiceProvider serviceProvider)
        {
            ValidationHelper.IsNotNull(indicatorManager, null);
            ValidationHelper.IsNotNull(serviceProvider, null);

            var estimatedFlow = ScalarIndicator.Create<IPumpingStation>(EstimatedFlowName, LocalizableString.FromResource(() => General.GeneralResources.EstimatedFlow), StandardQuantities.FlowRate,
            async (instance, context) =>
            {
                return await PumpingStationIndicators.ComputeEstimatedFlow(instance, context);
            });

            estimatedFlow.DefaultAggregationPeriod = TimeSpan.FromDays(1);
            indicatorManager.Register(estimatedFlow);

            var estimatedPumpedVolume24H = ScalarIndicator.Create<IPumpingStation>(EstimatedPumpedVolume24HName, LocalizableString.FromResource(() => General.GeneralResources.EstimatedPumpedVolume24H), StandardQuantities.Volume,
                async (instance, context) =>
                {
                    return await PumpingStationIndicators.ComputeEstimatedPumpedVolume(instance, context);
                });

            estimatedPumpedVolume24H.DefaultAggregationPeriod = TimeSpan.FromDays(1);
            indicatorManager.Register(estimatedPumpedVolume24H);
        }

        /// <summary>
        /// Returns null when no pump gives samples, including a station with no pumps. Pumps
        /// without an attached flow series are skipped.
        /// </summary>
        internal static async Task<IEnumerable<DataSample<double>>> ComputeEstimatedFlow(IPumpingStation instance, IIndicatorComputeContext context)
        {
            var dataSamples = new List<List<DataSample<double>>>();
            // Each pump is cast with "as", so an entry that is not a Pump reaches
            // ComputeEstimatedFlow as null.
            foreach (var pump in instance.Pumps.Select(p => p as Pump))
            {
                var pumpSamples = await PumpIndicators.ComputeEstimatedFlow(pump, context);
                if (pumpSamples == null)
                {
                    continue;
                }

                var samples = pumpSamples.ToList();
                // Add puts each pump's sample list into the list of series, so
                // dataSamples.Count is the number of contributing pumps.
                dataSamples.Add(samples);
            }

            if (dataSamples.Count > 0)
            {
                return SumSeriesDataSamples(dataSamples);
            }

            return null;
        }

        /// <summary>
        /// Returns an empty sequence, not null, when the station has no estimated-flow daily volume
        /// series. Otherwise it returns daily sums with 0 as the default value.
        /// </summary>
        internal static async Task<IEnumerable<DataSample<double>>> ComputeEstimatedPumpedVolume(IPumpingStation instance, IIndicatorComputeContext context)
        {
            ValidationHelper.IsNotNull(instance, null);
            ValidationHelper.IsNotNull(context, null);

            var scalarTimeSeries = instance.EstimatedFlow?.DailyVolumeTimeSeries;
            if (scalarTimeSeries == null)
            {
                return Enumerable.Empty<DataSample<double>>();
            }

            return await context.GetAggregatedData(scalarTimeSeries, AggregationFunction.Sum, TimeSpan.FromDays(1), 0d);
        }

        /// <summary>
        /// Sums several series onto the union of their timestamps. At each timestamp a series adds
        /// its latest valid sample at or before that time, and adds nothing before its first
        /// sample. Example: A has 5 at 00:00 and B has 2 at 12:00, giving 5 at 00:00 and 7 at
        /// 12:00.
        /// </summary>
        internal static IEnumerable<DataSample<double>> SumSeriesDataSamples(List<List<DataSample<double>>> scalarTimeSeriesSamples)
        {
            // Distinct runs before ToDictionary, so a timestamp shared by several series does not
            // throw a duplicate-key error.
            var resultDictionary = scalarTimeSeriesSamples.SelectMany(i => i).Select(ds => ds.Time).OrderBy(d => d).Distinct().ToDictionary(k => k, v => 0.0);
            var resultDates = resultDictionary.Keys.ToList();
            foreach (var series in scalarTimeSeriesSamples)
            {
                var orderedList = series.OrderBy(e => e.Time);

                foreach (var date in resultDates)
                {
                    // The ordered sequence is re-sorted and scanned for every date, so the cost
                    // grows with dates times samples.
                    var closestItem = orderedList.LastOrDefault(e => e.Time <= date);
                    if (closestItem != null && closestItem.IsValidAndNotMissing())
                    {
                        resultDictionary[date] += closestItem.Value;
                    }
                }
            }

            return resultDictionary.Select(d => InfluxDataSampleHelper.CreateRaw(d.Key, d.Value, true)).ToList();
        }
    }
}
