/*
 * Registers a steady ratio indicator for catchments and computes it by dividing the summed steady
 * volume by the summed drained volume in each interval of the compute period. Both time series are
 * read once for the whole period at the context's snapshot time and then filtered in memory per
 * interval. The result holds exactly one sample per interval, stamped at the interval start
 * rounded to seconds.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Collections.Immutable;
using FendaVia.Em2s;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Indicators;
using FendaVia.Influx.Monitoring.General;
using FendaVia.Influx.TimeSeries;
using FendaVia.Em2s.TimeSeries;

namespace FendaVia.Influx.Monitoring.StandardIndicators
{
	/// <summary>
	/// Specifies the catchment indicators.
	/// </summary>
	public class CatchmentIndicators : IIndicatorFactory
	{
		#region static

		/// <summary>
		/// SteadyRatio indicator.
		/// </summary>
		public static readonly string SteadyRatioIndicator = nameof(IndicatorsResources.SteadyRatio);
        
		#endregion
		/// <summary>
		/// Builds indicators of this factory in the specified IIndicatorManager instance.
		/// </summary>
		/// <param name="indicatorManager">The specified indicator manager instance.</param>
		/// <param name="serviceProvider">The specified service provider.</param>
		/// <exception cref="System.ArgumentNullException">indicatorManager</exception>
		public void Build(IIndicatorManager indicatorManager, FendaVia.Em2s.IServiceProvider serviceProvider)
		{
			ValidationHelper.IsNotNull(indicatorManager);
			ValidationHelper.IsNotNull(serviceProvider);

            // The method group supplies the computation, and the generic argument limits the
            // indicator to Catchment instances.
            indicatorManager.Register(ScalarIndicator.Create<Catchment>(SteadyRatioIndicator, LocalizableString.FromResource(() => IndicatorsResources.SteadyRatio),
							StandardQuantities.Percentage, ComputeSteadyInformation));

		}

		#region private methods

		internal static async Task<IEnumerable<DataSample<double>>> ComputeSteadyInformation(Catchment instance, IIndicatorComputeContext context)
		{
            DateTime startTime = context.ComputePeriod.StartTime;
            DateTime endTime = context.ComputePeriod.EndTime;

            List<DataSample<double>> results = new List<DataSample<double>>();

			// Steady volume comes from a series attached under a tag name, while drained volume
			// comes from the catchment's drain volume series.
			ScalarTimeSeries ts = instance.GetAttachedScalarTimeSeries(Consts.SteadyVolumeTimeSeriesTagName);
			ScalarTimeSeries drainedVolume = instance.GetDrainVolumeTimeSeries();

			List<DataSample<double>> steadySamples = new List<DataSample<double>>();
			List<DataSample<double>> drainedSamples = new List<DataSample<double>>();
			ComputePeriod period = context.ComputePeriod;
			// If either series is absent, both lists stay empty, so every interval gets a missing
			// sample.
			if (ts != null && drainedVolume != null)
			{
				steadySamples = (await ts.GetValidDataSamplesAsync(startTime, endTime, false, TimeSeriesExtensionQueryFlags.None, context.SnapshotTime)).ToList();
				drainedSamples = (await drainedVolume.GetValidDataSamplesAsync(startTime, endTime, false, TimeSeriesExtensionQueryFlags.None, context.SnapshotTime)).ToList();
			}

			// Traitement de chaque intervalle présent dans la période
			foreach (InfluxPeriodInterval interval in period.Intervals) 
			{
				DateTime calcTime = interval.StartTime.RoundToSeconds();

				// Calcul des ratios
				double steady = steadySamples.Where(e => e.Time >= interval.StartTime && e.Time < interval.EndTime).Sum(e => e.Value);
				double drained = drainedSamples.Where(e => e.Time >= interval.StartTime && e.Time < interval.EndTime).Sum(e => e.Value);

				var dataSample = InfluxDataSampleHelper.CreateMissing<double>(calcTime);
				// A zero or negative drained sum, including an interval with no drained samples,
				// leaves the missing sample in place and avoids dividing by zero.
				if (drained > 0)
				{
					double val = steady/drained;
					dataSample = InfluxDataSampleHelper.CreateRaw<double>(calcTime, val, true,  DataSampleQuality.Normal);
				}
				results.Add(dataSample);
			}

			return results.ToArray();
		}
		#endregion
	}
}
