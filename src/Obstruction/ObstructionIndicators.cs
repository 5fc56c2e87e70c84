/*
 * Registers four indicators computed for each level sensor from the blockage model attached to it:
 * daily hours of blockage, daily hours of overload, and hourly dry-weather and wet-weather level
 * thresholds. Each compute method checks its arguments and delegates to one of two shared
 * routines. These routines find the first ObstructionModel whose LevelMeter equals the sensor and
 * read a time series over the compute period as of the snapshot time. They then emit one sample
 * for each interval that holds data. A sensor without a model or series yields an empty result
 * rather than an error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Indicators;
using FendaVia.Influx.Monitoring;
using FendaVia.Em2s;
using FendaVia.Em2s.TimeSeries;

namespace FendaVia.Influx.Monitoring.Obstruction
{
  public class ObstructionIndicators : IIndicatorFactory
  {
    /// <summary>
    /// These names identify the indicators when they are registered with the manager.
    /// </summary>
    internal static readonly string ObstructionHoursPerDayName = "ObstructionHoursPerDay";
    internal static readonly string OverloadHoursPerDayName = "OverloadHoursPerDay";
    internal static readonly string DryWeatherThresholdName = "DryWeatherThreshold";
    internal static readonly string WetWeatherThresholdName = "WetWeatherThreshold";

    public void Build(IIndicatorManager indicatorManager, FendaVia.Em2s.IServiceProvider serviceProvider)
    {
      ValidationHelper.IsNotNull(indicatorManager);
      ValidationHelper.IsNotNull(serviceProvider);

      var obstructionHoursPerDayIndicator =
        ScalarIndicator.Create<SensorWithLevel>(
          ObstructionHoursPerDayName,
          LocalizableString.FromResource(() => ObstructionResourcesUI.BlockageHoursPerDay),
          StandardQuantities.Hour,
          ComputeHoursOfObstructionPerDay);
      // Hour counts are aggregated by day by default, matching the per-day meaning of the
      // indicator.
      obstructionHoursPerDayIndicator.DefaultAggregationPeriod = TimeSpan.FromDays(1);
      indicatorManager.Register( obstructionHoursPerDayIndicator );

      var overloadHoursPerDayIndicator = ScalarIndicator.Create<SensorWithLevel>(
        OverloadHoursPerDayName,
        LocalizableString.FromResource(() => ObstructionResourcesUI.OverloadHoursPerDay),
        StandardQuantities.Hour,
        ComputeHoursOfOverloadPerDay);
      overloadHoursPerDayIndicator.DefaultAggregationPeriod = TimeSpan.FromDays(1);
      indicatorManager.Register(overloadHoursPerDayIndicator);

      var dryWeatherThresholdIndicator = ScalarIndicator.Create<SensorWithLevel>(
        DryWeatherThresholdName,
        LocalizableString.FromResource(() => ObstructionResourcesUI.DryWeatherThreshold),
        StandardQuantities.WaterColumnHeight,
        ComputeDryWeatherThreshold);
      // The thresholds are level values, so they default to hourly aggregation.
      dryWeatherThresholdIndicator.DefaultAggregationPeriod = TimeSpan.FromHours(1);
      indicatorManager.Register( dryWeatherThresholdIndicator );

      var wetWeatherThresholdIndicator = ScalarIndicator.Create<SensorWithLevel>(
        WetWeatherThresholdName,
        LocalizableString.FromResource(() => ObstructionResourcesUI.WetWeatherThreshold),
        StandardQuantities.WaterColumnHeight,
        ComputeWetWeatherThreshold);
      wetWeatherThresholdIndicator.DefaultAggregationPeriod = TimeSpan.FromHours(1);
      indicatorManager.Register(wetWeatherThresholdIndicator);
    }
    internal static async Task<IEnumerable<DataSample<double>>> ComputeHoursOfObstructionPerDay(SensorWithLevel instance,
				IIndicatorComputeContext context)
    {
      ValidationHelper.IsNotNull(instance);
      ValidationHelper.IsNotNull(context);

      return await ComputeHoursPerDay(instance, context);
    }

    internal static async Task<IEnumerable<DataSample<double>>> ComputeHoursOfOverloadPerDay(SensorWithLevel instance,
			IIndicatorComputeContext context)
    {
      ValidationHelper.IsNotNull(instance);
      ValidationHelper.IsNotNull(context);

      // Passing false selects the overload state series and the duration-based count instead of
      // the summed obstruction state.
      return await ComputeHoursPerDay(instance, context, false);
    }

    internal static async Task<IEnumerable<DataSample<double>>> ComputeDryWeatherThreshold(SensorWithLevel instance,
			IIndicatorComputeContext context)
    {
      ValidationHelper.IsNotNull(instance);
      ValidationHelper.IsNotNull(context);

      return await ComputeWeatherThreshold(instance, context);
    }

    internal static async Task<IEnumerable<DataSample<double>>> ComputeWetWeatherThreshold(SensorWithLevel instance,
			IIndicatorComputeContext context)
		{
			ValidationHelper.IsNotNull(instance);
			ValidationHelper.IsNotNull(context);

			// Passing false makes the wet-weather ratio apply instead of the dry-weather one.
			return await ComputeWeatherThreshold(instance, context, false);
		}

		private static async Task<IEnumerable<DataSample<double>>> ComputeWeatherThreshold(SensorWithLevel instance,
			IIndicatorComputeContext context, bool isDryWeather = true)
		{
			var results = new List<DataSample<double>>();
			
			// Only the first model attached to the sensor is used; if there is none, the result is
			// empty.
			var model = context.EntityStore.Entities.OfType<ObstructionModel>().FirstOrDefault(m => m.LevelMeter == instance);
			if (model != null)
			{
				// Both thresholds come from the same hourly dry-weather level series; only the
				// ratio differs.
				var hourlyLevel = model.GetHourlyDryWeatherLevelTimeSeries();
				if (hourlyLevel != null)
				{
          // Samples are fetched once for the whole period, as of the context's snapshot time, then
          // split by interval in memory.
          var data = (await hourlyLevel.GetValidDataSamplesAsync( context.ComputePeriod.StartTime, context.ComputePeriod.EndTime, false, Influx.TimeSeries.TimeSeriesExtensionQueryFlags.Default, context.SnapshotTime ).ConfigureAwait( false )).ToArray();
					var intervals = context.ComputePeriod.Intervals;
					foreach (var interval in intervals)
					{
						// Intervals are half-open, so a sample stamped at an interval's end time
						// belongs to the next interval.
						var daySamples = data.Where(d => d.Time >= interval.StartTime && d.Time < interval.EndTime);
						// An interval without samples produces no result at all, not a zero
						// threshold.
						if (daySamples.Any())
						{
							var ratio = isDryWeather ? model.DryWeatherMaxLevelRatio : model.WetWeatherMaxLevelRatio;
							// The highest sample is taken. For example, levels 0.2 and
							// 0.3 with a ratio of 1.5 give 0.45.
							var max = daySamples.Max(d => d.Value);
							// One result is added per interval, stamped at the interval start.
							results.Add(DataSampleHelper.CreateRaw(interval.StartTime, max * ratio));
						}
					}
				}
			}
			
			return results;
		}

		private static async Task<IEnumerable<DataSample<double>>> ComputeHoursPerDay(SensorWithLevel instance,
			IIndicatorComputeContext context,
			bool ofObstruction = true)
    {
			// The null-conditional calls let a missing model lead to the same empty result as a
			// missing series.
			var model = context.EntityStore.Entities.OfType<ObstructionModel>().FirstOrDefault(m => m.LevelMeter == instance);
			var stateTimeSeries = ofObstruction
				? model?.GetHourlyObstructionStateTimeSeries()
				: model?.GetHourlyOverloadStateTimeSeries();
			if (stateTimeSeries == null)
			{
				return new List<DataSample<double>>();
			}
			var result = new List<DataSample<double>>();
    	// States are read over the full compute period with the same query options as the
    	// threshold computation.
    	var states = (await stateTimeSeries.GetValidDataSamplesAsync( context.ComputePeriod.StartTime, context.ComputePeriod.EndTime, false, Influx.TimeSeries.TimeSeriesExtensionQueryFlags.Default, context.SnapshotTime )).ToArray();

			var intervals = context.ComputePeriod.Intervals;
			foreach (var interval in intervals)
			{
				var daySamples = states.Where(d => d.Time >= interval.StartTime && d.Time < interval.EndTime);
				// An interval with no state samples yields no value, so a day without data can be
				// told apart from a day with zero hours.
				if (daySamples.Any())
				{
					// Each obstruction sample is treated as the fraction of an hour spent blocked.
					// For example, samples 1, 0.5 and 0 give 1 + 0.5 = 1.5 hours.
					// Overload instead measures the time the signal equals 1.0 across the
					// interval.
					var hours = ofObstruction
						? daySamples.Sum(d => d.Value)
						: GetOverloadDuration(interval.StartTime, interval.EndTime, daySamples);
					// The value is in hours, the quantity the indicator declares.
					result.Add(DataSampleHelper.CreateRaw(interval.StartTime, hours));
				}
			}
			return result;
    }

		/// <summary>
		/// Converts the duration reported by DurationOfSignal into hours; for example, 90 minutes
		/// becomes 1.5. The interval bounds are passed with the samples so that the duration is
		/// measured within that interval only.
		/// </summary>
		private static double GetOverloadDuration(DateTime startTime, DateTime endTime, IEnumerable<DataSample<double>> overloadDataSamples)
		{
			var duration =
				Influx.TimeSeries.ScalarMathMethods.DurationOfSignal(startTime, endTime, overloadDataSamples.ToArray(), 1.0).TotalHours;
			return duration;
		}
	}
}
