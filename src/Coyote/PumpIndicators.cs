/*
 * Computes and registers a scalar indicator for pumps that multiplies each run-time sample by the
 * flow sample of the same calendar day. Build checks its arguments, creates the indicator with a
 * delegate that calls ComputeEstimatedFlow, sets a one-day default aggregation and registers it.
 * ComputeEstimatedFlow reads both series over the context's compute period at its snapshot time;
 * PumpingStationIndicators also calls it per pump and sums the results.
 */
using FendaVia.Em2s;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Indicators;
using FendaVia.Influx.TimeSeries;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace FendaVia.Influx.Monitoring.Coyote
{
    /// <summary>
    /// Provides access to the indicators calculated for the <see cref="Pump"/>s.
    /// </summary>
    public class PumpIndicators : IIndicatorFactory
    {
        /// <summary>
        /// Gets or sets the instance name of the <see cref="EstimatedFlow"/> indicator of a <see cref="Pump"/>, which is an estimation of the flow exiting the pump based of the flow sensor and the run time.
        /// </summary>
        public static readonly string EstimatedFlowName = "EstimatedFlow";

        /// <summary>
        /// Returns null, not an empty list, when the pump has no attached "Estimated Flow" series;
        /// the station sum skips such pumps.
        /// </summary>
        public static async Task<IEnumerable<DataSample<double>>> ComputeEstimatedFlow(Pump instance, IIndicatorComputeContext context)
        {
            var flowTimeSeries = instance.GetAttachedScalarTimeSeries("Estimated Flow");
            if (flowTimeSeries == null)
            {
                return null;
            }
            var flowSamples = await flowTimeSeries.GetValidDataSamplesAsync(context.ComputePeriod.StartTime, context.ComputePeriod.EndTime, true, TimeSeriesExtensionQueryFlags.Default, context.SnapshotTime);
            var samples = await instance.RunTimeSeries.GetValidDataSamplesAsync(context.ComputePeriod.StartTime, context.ComputePeriod.EndTime, true, TimeSeriesExtensionQueryFlags.Default, context.SnapshotTime);

            var result = new List<DataSample<double>>();
            foreach (var sample in samples)
            {
                // Pairing is by calendar date only, so time of day is ignored; two flow samples on
                // one date make SingleOrDefault throw.
                var flowSample =
                flowSamples
                    .Where(s => s.Time.Date == sample.Time.Date)
                    .SingleOrDefault();
                // Run-time samples with no flow sample that day are dropped, not given zero.
                if (flowSample != null)
                {
                    // A run sample of 6 with a flow sample of 12 gives 72, stamped with the run
                    // sample's time.
                    var flowIndicator = InfluxDataSampleHelper.CreateRaw(sample.Time, sample.Value * flowSample.Value, true);
                    result.Add(flowIndicator);
                }
            }

            return result;
        }

        /// <inheritdoc/>
        public void Build(IIndicatorManager indicatorManager, FendaVia.Em2s.IServiceProvider serviceProvider)
        {
            ValidationHelper.IsNotNull(indicatorManager, null);
            ValidationHelper.IsNotNull(serviceProvider, null);

            var estimatedFlow = ScalarIndicator.Create<Pump>(EstimatedFlowName, LocalizableString.FromResource(() => General.GeneralResources.EstimatedFlow), StandardQuantities.Volume,
            async (instance, context) =>
            {
                return await PumpIndicators.ComputeEstimatedFlow(instance, context);
            });

            estimatedFlow.DefaultAggregationPeriod = TimeSpan.FromDays(1);
            indicatorManager.Register(estimatedFlow);
        }
    }
}
