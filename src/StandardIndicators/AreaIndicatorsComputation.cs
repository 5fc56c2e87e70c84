using FendaVia.Em2s;
using FendaVia.Influx.Client;
using FendaVia.Influx.Hierarchies;
using FendaVia.Influx.Monitoring.General;

namespace FendaVia.Influx.Monitoring.StandardIndicators
{
	/// <summary>
	/// Computations of the area indicators registered by <see cref="AreaIndicators"/>: drained volume and rain of the
	/// sub-areas.
	/// </summary>
	internal static class AreaIndicatorsComputation
	{
		/// <summary>
		/// Drained volume of the area per aggregation interval: the area's own hourly drained volume series, or, when it
		/// has none, the sum of those of the catchments below it.
		/// </summary>
		internal static Task<IEnumerable<DataSample<double>>> ComputeDrainVolume(IArea instance, IIndicatorComputeContext context)
		{
			ValidationHelper.IsNotNull(instance);
			ValidationHelper.IsNotNull(context);

			IEnumerable<IInfluxEntity> drained = instance.GetAttachedScalarTimeSeries(CatchmentExtensions.DrainVolume1hTag) is not null
				? new[] { instance }
				: context.GetDescendantsUsingDefaultHierarchy<Catchment>(instance).Where(c => c.GetAttachedScalarTimeSeries(CatchmentExtensions.DrainVolume1hTag) is not null);

			return context.GetAggregatedData(drained, CatchmentExtensions.DrainVolume1hTag, AggregationFunction.Sum, AggregationFunction.Sum, context.AggregationPeriod, 0);
		}

		/// <summary>
		/// One row per sub-area with its rain accumulation over the calendar periods ending at the context's end time:
		/// today, yesterday, this week, this month, and the last 24 hours, 48 hours, 7 days and 30 days.
		/// </summary>
		internal static async Task<TableValues> ComputeCalendarRainAccumulationBySubareas(IArea instance, IIndicatorComputeContext context)
		{
			ValidationHelper.IsNotNull(instance);
			ValidationHelper.IsNotNull(context);

			DateTime end = context.EndTime;
			DateTime today = end.Date;
			DateTime week = today.AddDays(-(((int)today.DayOfWeek + 6) % 7));
			DateTime month = new DateTime(today.Year, today.Month, 1, 0, 0, 0, today.Kind);
			var periods = new (string Header, DateTime Start, DateTime End)[]
			{
				(IndicatorsResources.Today, today, end),
				(IndicatorsResources.Yesterday, today.AddDays(-1), today),
				(IndicatorsResources.Week, week, end),
				(IndicatorsResources.Month, month, end),
				(IndicatorsResources.Minus24Hours, end.AddHours(-24), end),
				(IndicatorsResources.Minus48Hours, end.AddHours(-48), end),
				(IndicatorsResources.Minus7Days, end.AddDays(-7), end),
				(IndicatorsResources.Minus30Days, end.AddDays(-30), end),
			};

			var rows = new List<TableRow>();
			foreach (RainArea subArea in GetSubAreas(instance, context))
			{
				var row = new TableRow(subArea.Name);
				foreach (var period in periods)
				{
					row.AddValues(StandardQuantities.RainAccumulation, await GetRawRain(subArea, period.Start, period.End, context.SnapshotTime));
				}

				rows.Add(row);
			}

			return new TableValues(periods.Select(p => p.Header), rows);
		}

		/// <summary>One named value per sub-area: its raw rain accumulated over the context's period.</summary>
		internal static Task<IEnumerable<DoubleNamedValue>> ComputeChildAreaRawRain(IArea instance, IIndicatorComputeContext context)
			=> ComputeChildAreaRawRain(instance, context, context.StartTime, context.EndTime);

		/// <summary>One named value per sub-area: its raw rain accumulated over the day before the context's end time.</summary>
		internal static Task<IEnumerable<DoubleNamedValue>> ComputeChildAreaRawRainYesterday(IArea instance, IIndicatorComputeContext context)
			=> ComputeChildAreaRawRain(instance, context, context.EndTime.Date.AddDays(-1), context.EndTime.Date);

		private static async Task<IEnumerable<DoubleNamedValue>> ComputeChildAreaRawRain(IArea instance, IIndicatorComputeContext context, DateTime start, DateTime end)
		{
			ValidationHelper.IsNotNull(instance);
			ValidationHelper.IsNotNull(context);

			var result = new List<DoubleNamedValue>();
			foreach (RainArea subArea in GetSubAreas(instance, context))
			{
				result.Add(DoubleNamedValue.Create(subArea.Name, await GetRawRain(subArea, start, end, context.SnapshotTime), StandardQuantities.RainAccumulation));
			}

			return result;
		}

		/// <summary>The rain areas directly below the area in the default hierarchy.</summary>
		private static IEnumerable<RainArea> GetSubAreas(IArea instance, IIndicatorComputeContext context)
			=> context.HierarchyService.GetChildren(StandardHierarchies.Default, instance.Id).Select(n => n.Entity).OfType<RainArea>();

		/// <summary>The sum of the valid raw rain samples of [start, end); null when the area has no raw rain series.</summary>
		private static async Task<double?> GetRawRain(RainArea area, DateTime start, DateTime end, DateTime? snapshotTime)
		{
			ScalarTimeSeries? rain = area.GetRawRainTimeSeries();
			if (rain is null)
			{
				return null;
			}

			return (await rain.GetValidDataSamplesAsync(start, end, false, TimeSeriesExtensionQueryFlags.None, snapshotTime)).Sum(s => s.Value);
		}
	}
}
